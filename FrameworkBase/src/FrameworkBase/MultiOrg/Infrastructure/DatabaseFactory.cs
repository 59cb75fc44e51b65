/*
 * Gives the MultiOrg database its own factory type: an empty marker interface, and a class that
 * passes the connection string and SysRoleEntity's assembly and namespace to the DatabaseFactory
 * base.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using Newtouch.Infrastructure;

namespace FrameworkBase.MultiOrg.Infrastructure
{
    /// <summary>
    /// MultiOrg 数据库（SQL Server）工厂
    /// </summary>
    public interface IDefaultDatabaseFactory : IDatabaseFactory
    {
    }

    public class DefaultDatabaseFactory : DatabaseFactory, IDefaultDatabaseFactory
    {
        public DefaultDatabaseFactory(string connectionString)
            : base(connectionString, typeof(SysRoleEntity).Assembly, typeof(SysRoleEntity).Namespace)
        {
        }
    }
}
