/*
 * Returns active menu-type modules, optionally limited to those granted to given roles, sorted by
 * px; deletion refuses modules that still have children. Filters stay as composable queries until
 * they are materialized.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.Oracle.DmnService
{
    /// <summary>
    /// 菜单（权限模块）领域服务
    /// </summary>
    public sealed class SysModuleDmnService : DmnServiceBase, ISysModuleDmnService
    {
        private readonly ISysModuleRepo _sysModuleRepo;
        private readonly ISysRoleAuthorizeRepo _sysRoleAuthorizeRepo;

        public SysModuleDmnService(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
           
        }

        /// <summary>
        /// 获取菜单列表，适用于菜单管理界面及当前用户菜单加载
        /// </summary>
        /// <param name="roleIdList">角色Id列表，非全部获取时为空则返回空</param>
        /// <param name="isRoot">是否获取全部</param>
        public IList<SysModuleEntity> GetMenuList(IList<string> roleIdList, bool isRoot = false)
        {
            var str = EnumModuleTargetType.menu.ToString();
            // Keeps modules whose Target equals the menu enum name and whose zt is "1"; the query
            // stays deferred so the role filter joins it.
            var moduleCollection = _sysModuleRepo.IQueryable().Where(a => a.Target == str && a.zt == "1");
            if (!isRoot)
            {
                // Only a null list returns null; an empty list matches nothing and returns an
                // empty list.
                if (roleIdList == null)
                {
                    return null;
                }
                // Ids of modules granted by active authorizations for these roles, used as a
                // subquery.
                var userModuleCollection = _sysRoleAuthorizeRepo.IQueryable(a => a.zt == "1" && roleIdList.Contains(a.RoleId)).Select(a => a.ItemId);
                moduleCollection = moduleCollection.Where(a => userModuleCollection.Contains(a.Id));
            }
            // Any value other than exactly "true" clears IsAuthorize on every loaded entry before
            // the in-memory sort.
            if (ConfigHelper.AppSettings("IsBaseLoginUserAuthorize") != "true")
            {
                var moduleList = moduleCollection.ToList();
                moduleList.ForEach(p => p.IsAuthorize = null);
                return moduleList.OrderBy(t => t.px).ToList();
            }
            return moduleCollection.OrderBy(p => p.px).ToList();
        }

        /// <summary>
        /// 删除菜单功能
        /// </summary>
        public void DeleteForm(string keyValue)
        {
            // Any row whose ParentId is this key blocks the delete.
            if (_sysModuleRepo.IQueryable().Count(t => t.ParentId.Equals(keyValue)) > 0)
            {
                throw new FailedException("不能删除该节点下的子节点！");
            }

            _sysModuleRepo.Delete(t => t.Id == keyValue);
        }
    }
}
