/*
 * Gives module entities the shared RepositoryBase behaviour, including the Update override that
 * skips key and creation fields, over the default database factory.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 菜单表数据访问处理类
    /// </summary>
    public sealed class SysModuleRepo : RepositoryBase<SysModuleEntity>, ISysModuleRepo
    {
        public SysModuleRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }
    }
}
