using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure;

namespace FrameworkBase.Infrastructure
{
    /// <summary>
    /// 默认数据库（SQL Server 或 Oracle）工厂
    /// </summary>
    public interface IDefaultDatabaseFactory : IDatabaseFactory
    {
    }

    public class DefaultDatabaseFactory : DatabaseFactory, IDefaultDatabaseFactory
    {
        public DefaultDatabaseFactory(string connectionString)
            : base(connectionString, typeof(SysUserEntity).Assembly, typeof(SysUserEntity).Namespace)
        {
        }
    }

    /// <summary>
    /// The project's transaction: BeginTrans and Begin give the transaction itself, already begun.
    /// </summary>
    public class EFDbTransaction : Newtouch.Infrastructure.EF.EFDbTransaction
    {
        public EFDbTransaction(IDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        public EFDbTransaction BeginTrans()
        {
            return this;
        }

        public EFDbTransaction Begin()
        {
            return this;
        }
    }
}
