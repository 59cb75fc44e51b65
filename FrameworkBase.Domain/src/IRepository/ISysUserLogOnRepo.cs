/*
 * Declares setting a user's nullable locked flag and storing a new password for the record with
 * the given key.
 */
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysUserLogOnRepo : IRepositoryBase<SysUserLogOnEntity>
    {
        void UpdateLockedStatus(string userId, bool? locked);
        void RevisePassword(string userPassword, string keyValue);
    }
}
