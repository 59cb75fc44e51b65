using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Repository
{
    /// <summary>
    /// 用户表
    /// </summary>
    public sealed class SysUserRepo : RepositoryBase<FrameworkBase.Domain.Entity.SysUserEntity>, ISysUserRepo
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="databaseFactory">数据上下文</param>
        public SysUserRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
    }
}
