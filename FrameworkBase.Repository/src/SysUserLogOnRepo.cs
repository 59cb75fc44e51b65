/*
 * Maintains the login record tied to a user: one method sets its lock flag, and the other replaces
 * its password with a salted hash. Both find the record by UserId, stamp it through Modify, then
 * write it back with the base Update. When no record matches, nothing is changed.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Extension;
using Newtouch.Infrastructure.EF;
using System;
using System.Linq;

namespace FrameworkBase.Repository
{
    /// <summary>
    /// 用户登录账户
    /// </summary>
    public sealed class SysUserLogOnRepo : RepositoryBase<FrameworkBase.Domain.Entity.SysUserLogOnEntity>, ISysUserLogOnRepo
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="databaseFactory">数据上下文</param>
        public SysUserLogOnRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// 设置账户锁定
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="locked"></param>
        public void UpdateLockedStatus(string userId, bool? locked)
        {
            var model = IQueryable().FirstOrDefault(t => t.UserId == userId);
            if (model != null)
            {
                model.Locked = locked;
                model.Modify();
                Update(model, null, null);
            }
        }
        /// <summary>
        /// 修改登陆密码
        /// </summary>
        /// <param name="userPassword"></param>
        /// <param name="keyValue"></param>
        public void RevisePassword(string userPassword, string keyValue)
        {
            var logOnModel = base.FindEntity(t => t.UserId == keyValue);
            if (logOnModel != null)
            {
                // Each password change makes a new salt, so setting the same password twice stores
                // two different values.
                logOnModel.UserSecretkey = Guid.NewGuid().ToString().MD5_16().ToUpper();
                // The stored value is MD5_32 of (uppercased MD5_32 of the plain password followed
                // by the new secret key), uppercased at each step. Any login check must repeat
                // these steps with the stored UserSecretkey in the same order.
                logOnModel.UserPassword = (userPassword.MD5_32().ToUpper() + logOnModel.UserSecretkey).ToUpper().MD5_32().ToUpper();
                logOnModel.Modify();
                // Only the three named columns are written, so other fields changed on the entity
                // in memory are not saved by this call.
                Update(logOnModel, new string[] { "UserPassword", "UserSecretkey", "ChangePasswordDate" }, null);
            }
        }
    }
}
