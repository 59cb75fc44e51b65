/*
 * Gives role authorization records a repository on the default database factory that adds nothing
 * to the inherited RepositoryBase operations.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;

namespace FrameworkBase.Repository
{
    public sealed class SysRoleAuthorizeRepo : RepositoryBase<SysRoleAuthorizeEntity>, ISysRoleAuthorizeRepo
    {
        public SysRoleAuthorizeRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
    }
}
