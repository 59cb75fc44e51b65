/*
 * Declares saving a role together with an array of permission ids, and deleting a role by key.
 */
using FrameworkBase.Domain.Entity;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface ISysRoleDmnService
    {
        void SubmitForm(SysRoleEntity roleEntity, string[] permissionIds, string keyValue);
        void DeleteForm(string keyValue);
    }
}
