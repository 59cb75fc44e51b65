/*
 * Builds active menu lists and guards module deletion. Menus are modules whose target is not MVC
 * and whose status is "1". Unless the caller is a super administrator, they are narrowed to
 * modules named in active grants for the given roles. Results are sorted by px. A module cannot be
 * deleted while any module names it as its parent.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;

namespace FrameworkBase.DmnService
{
    /// <summary>
    /// 功能模块
    /// </summary>
    public sealed class SysModuleDmnService : DmnServiceBase, ISysModuleDmnService
    {
        private readonly ISysModuleRepo sysModuleRepo;
        private readonly ISysRoleAuthorizeRepo sysRoleAuthorizeRepo;

        public SysModuleDmnService(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        public IList<SysModuleEntity> GetMenuList(IList<string> roleIdList, bool isRoot = false)
        {
            var data = sysModuleRepo.IQueryable()
                .Where(p => p.Target != EnumModuleTargetType.MVC.ToString() && p.zt == "1");

            if (!isRoot) //非超级管理员，获取相应权限菜单
            {
                // A caller who is not a super administrator and passes no role list gets null, not
                // an empty list.
                if (roleIdList == null) return null;
                // authData is kept as a query, so the role filter is composed into the module
                // query.
                var authData = sysRoleAuthorizeRepo.IQueryable(p => p.zt == "1" && roleIdList.Contains(p.RoleId)).Select(p => p.ItemId);
                data = data.Where(p => authData.Contains(p.Id));
            }
            if (SystemInfo.GetSystemInfo.IsSaaSVersion != true)
            {
                // Outside the SaaS version, the rows are loaded into memory so that ParentName can
                // be cleared on each entity before sorting.
                var multipleData = data.ToList();
                multipleData.ForEach(p => p.ParentName = null);
                return multipleData.OrderBy(p => p.px).ToList();
            }

            return data.OrderBy(p => p.px).ToList();
        }

        /// <summary>
        /// 删除模块菜单
        /// </summary>
        /// <param name="keyValue">主键</param>
        public void DeleteForm(string keyValue)
        {
            // Deletion stops with a FailedException if any child module exists. Only the module
            // with this key is removed; it is never a cascade.
            if (sysModuleRepo.IQueryable().Count(p => p.ParentId.Equals(keyValue)) > 0)
            {
                throw new FailedException("此模块下存在子模块，无法删除！");
            }
            sysModuleRepo.Delete(p => p.Id == keyValue);
        }
    }
}
