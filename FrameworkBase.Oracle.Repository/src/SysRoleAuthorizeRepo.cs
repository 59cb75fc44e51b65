/*
 * Repository for role-authorization entities that adds no members of its own and relies entirely
 * on RepositoryBase operations over the injected database factory.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysRoleAuthorizeRepo : RepositoryBase<SysRoleAuthorizeEntity>, ISysRoleAuthorizeRepo
    {
        public SysRoleAuthorizeRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
    }
}
