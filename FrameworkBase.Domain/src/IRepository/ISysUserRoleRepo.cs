/*
 * Declares the user-role link lookup in both directions as lists of id strings, and saving a
 * role's users from one userIds string.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysUserRoleRepo : IRepositoryBase<SysUserRoleEntity>
    {
        IList<string> GetUserIdListByRoleId(string roleId);
        IList<string> GetRoleIdListByUserId(string userId);
        void SubmitRoleUser(string roleId, string userIds);
    }
}
