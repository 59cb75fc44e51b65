/*
 * Repository for role grant rows with no members of its own. Queries, inserts and the
 * field-skipping Update come from RepositoryBase, over the default database factory.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 角色权限表数据访问处理类
    /// </summary>
    public sealed class SysRoleAuthorizeRepo : RepositoryBase<SysRoleAuthorizeEntity>, ISysRoleAuthorizeRepo
    {
        public SysRoleAuthorizeRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }
    }
}
