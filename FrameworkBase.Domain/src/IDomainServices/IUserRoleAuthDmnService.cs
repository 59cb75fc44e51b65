/*
 * Declares reading the roles of one user and setting that user's roles from an array of role ids.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface IUserRoleAuthDmnService
    {
        IList<SysRoleEntity> GetUserRoleList(string userId);
        void UpdateUserRole(string userId, string[] roleIdList);
    }
}
