/*
 * Decides whether any of a set of roles may perform an action URL, either across all modules or
 * within one module. Both ActionValidate overloads follow the same order. "Visit" is always
 * allowed, and a null or empty role list is denied. Otherwise QueryMyAuthorize joins the roles'
 * active grants to active modules, and the action is matched against each grant's URL with its
 * query string removed.
 */
using FrameworkBase.Application.Interface;
using FrameworkBase.Domain.BusinessObjects;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtouch.Core.Common.Extension;

namespace FrameworkBase.Application.Implementation
{
    public sealed class RoleAuthorizeApp : AppBase, IRoleAuthorizeApp
    {
        private readonly ISysRoleAuthorizeRepo _sysRoleAuthorizeRepo;
        private readonly ISysModuleRepo _sysModuleRepo;

        /// <summary>
        /// 功能权限验证
        /// </summary>
        /// <param name="roleIdList">角色Id</param>
        /// <param name="action">功能权限编码</param>
        /// <returns></returns>
        public bool ActionValidate(IList<string> roleIdList, string action)
        {
            // This check runs before the role list is inspected, so "Visit" passes even for a user
            // with no roles. A null action throws here.
            if (action.Equals("Visit", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (roleIdList == null || roleIdList.Count == 0)
            {
                return false;
            }
            List<AuthorizeActionModel> list = QueryMyAuthorize(roleIdList);
            foreach (var item in list)
            {
                // Only the part before the first '?' is compared, ignoring case. For example, a
                // grant "/Sys/User/Edit?id=1" matches the action "/sys/user/edit". Grants with an
                // empty URL never match.
                if (!string.IsNullOrEmpty(item.authorizeurl) && item.authorizeurl.Split('?')[0].Equals(action, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ActionValidate(IList<string> roleIdList, string moduleId, string action)
        {
            if (action.Equals("Visit", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (roleIdList == null || roleIdList.Count == 0)
            {
                return false;
            }
            List<AuthorizeActionModel> list = QueryMyAuthorize(roleIdList);
            // Keeps only grants of the given module, ignoring case, so the same URL granted under
            // another module does not count.
            list = list.FindAll(t => t.moduleid.Equals(moduleId, StringComparison.OrdinalIgnoreCase));

            foreach (var item in list)
            {
                if (!string.IsNullOrEmpty(item.authorizeurl) && item.authorizeurl.Split('?')[0].Equals(action, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        #region 私有方法

        /// <summary>
        /// 查询我的功能权限菜单
        /// </summary>
        /// <param name="roleIdList"></param>
        /// <returns></returns>
        private List<AuthorizeActionModel> QueryMyAuthorize(IList<string> roleIdList)
        {
            List<AuthorizeActionModel> authorizeUrlList = new List<AuthorizeActionModel>();
            // Loads all active modules (zt "1") into memory, because each grant is looked up by Id
            // in the loop below.
            List<SysModuleEntity> moduleList = _sysModuleRepo.IQueryable(t => t.zt == "1").ToList();
            // Gets the active grants for any of the roles. A function granted to several of the
            // roles yields duplicate entries, which does not change the match result.
            List<SysRoleAuthorizeEntity> roleAuthorizeList = _sysRoleAuthorizeRepo.IQueryable(t => t.zt == "1" && roleIdList.Contains(t.RoleId)).ToList();
            foreach (SysRoleAuthorizeEntity item in roleAuthorizeList)
            {
                // A grant whose ItemId names no active module is skipped, so a disabled module
                // grants its action to no role.
                var moduleEntity = moduleList.Find(t => t.Id == item.ItemId);
                if(moduleEntity != null)
                {
                    authorizeUrlList.Add(new AuthorizeActionModel() { authorizeurl =moduleEntity.AuthorizeUrl, moduleid=moduleEntity.Id });
                }
            }
            return authorizeUrlList;
        }

        #endregion
    }
}
