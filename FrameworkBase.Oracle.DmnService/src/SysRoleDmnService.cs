/*
 * Saves and deletes roles along with the rows that depend on them. SubmitForm builds every
 * permission assignment in memory first. It then opens one EFDbTransaction that writes the role,
 * clears the role's old assignments, inserts the new ones and commits. DeleteForm removes the
 * role, its assignment rows and its user-role rows in the same way.
 */
using FrameworkBase.Domain;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using FrameworkBase.Infrastructure.DmnServiceUtils;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Extension;
using System.Collections.Generic;
using System.Linq;
namespace FrameworkBase.Oracle.DmnService
{
    public sealed class SysRoleDmnService : DmnServiceBase, ISysRoleDmnService
    {
        public SysRoleDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
        private readonly ISysModuleRepo _sysModuleRepo;
        public void SubmitForm(SysRoleEntity roleEntity, string[] permissionIds, string keyValue)
        {
            // A non-empty keyValue selects updating that role, and null or empty selects creating
            // one; the same test later picks Update or Insert.
            if (!string.IsNullOrEmpty(keyValue))
                roleEntity.Modify(keyValue);
            else
                roleEntity.Create();
            var list1 =  _sysModuleRepo.IQueryable().ToList();
            var roleAuthorizeEntityList = new List<SysRoleAuthorizeEntity>();
            // permissionIds must not be null; an empty array leaves the role with no permission
            // assignments after the delete below.
            foreach (var item in permissionIds)
            {
                var roleAuthorizeEntity = new SysRoleAuthorizeEntity();
                roleAuthorizeEntity.Create();
                // Read after Modify or Create has run, so each assignment takes the Id the role
                // ends up with.
                roleAuthorizeEntity.RoleId = roleEntity.Id;
                roleAuthorizeEntity.ItemId = item;
                roleAuthorizeEntity.ItemType = DbEnumValue.GetEnumValue<PermissionItemType>(PermissionItemType.Permission);
                roleAuthorizeEntityList.Add(roleAuthorizeEntity);
            }
            using (var dtb = new EFDbTransaction(_databaseFactory))
            {
                if (!string.IsNullOrEmpty(keyValue))
                {
                    dtb.Update(roleEntity);
                }
                else
                {
                    dtb.Insert(roleEntity);
                }
                // Deleting before inserting replaces the set rather than merging it, and each
                // entry in permissionIds, duplicates included, becomes its own row.
                dtb.Delete<SysRoleAuthorizeEntity>(t => t.RoleId == roleEntity.Id);
                for (var i = 0; i < roleAuthorizeEntityList.Count; i++)
                {
                    dtb.Insert(roleAuthorizeEntityList[i]);
                }
                // Commit is reached only if every write above succeeded.
                dtb.Commit();
            }
        }
        public void DeleteForm(string keyValue)
        {
            using (var dtb = new EFDbTransaction(_databaseFactory))
            {
                dtb.Delete<SysRoleEntity>(t => t.Id == keyValue);
                dtb.Delete<SysRoleAuthorizeEntity>(t => t.RoleId == keyValue);
                dtb.Delete<SysUserRoleEntity>(t => t.RoleId == keyValue);
                dtb.Commit();
            }
        }
    }
}
