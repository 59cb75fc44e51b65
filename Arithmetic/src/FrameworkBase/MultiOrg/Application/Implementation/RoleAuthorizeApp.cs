/*
 * Decides whether a set of roles may perform a named action, either anywhere or within one module.
 * Both ActionValidate overloads return true for the home-page action. Otherwise they deny an empty
 * role list or an operator without an organisation id. They then load the action models that the
 * roles grant in that organisation and compare the action with each EnCode up to its first '?'.
 * QueryRoleAuthorizeActionModelByRole builds those models by joining active modules with active
 * role grants in memory.
 */
using FrameworkBase.MultiOrg.Domain.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBase.MultiOrg.Application.Interface;
using FrameworkBase.MultiOrg.Domain.BusinessObjects;

namespace FrameworkBase.MultiOrg.Application.Implementation
{
    public sealed class RoleAuthorizeApp : AppBase, IRoleAuthorizeApp
    {
        /// <summary>
        /// Role-to-module grants, filtered by status, RoleId and ItemId.
        /// </summary>
        private readonly ISysRoleAuthorizeRepo _RoleAuthorizeRepo;
        private readonly ISysModuleRepo _ModulesRepo;

        /// <summary>
        /// 验证权限动作
        /// </summary>
        public bool ActionValidate(IList<string> roleIdList, string action)
        {
            // The home-page action is granted to everyone, even when there are no roles or no
            // organisation.
            if (string.Equals(action, "OperateHomePageAuthorization", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                if (roleIdList == null || roleIdList.Count == 0)
                {
                    return false;
                }
                var user = base.UserIdentity;
                // Modules are scoped by organisation, so without an organisation id nothing can
                // match.
                if (string.IsNullOrWhiteSpace(user.orgId)) return false;
                var authorizeActionModelList = QueryRoleAuthorizeActionModelByRole(roleIdList, user.orgId);
                foreach (var model in authorizeActionModelList)
                {
                    if (!string.IsNullOrEmpty(model.EnCode))
                    {
                        // Only the text before the first '?' is compared, ignoring case, so EnCode
                        // "Edit?id=1" and EnCode "Edit" both match the action "edit".
                        string[] strpermission = model.EnCode.Split('?');
                        if (strpermission[0].Equals(action, System.StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 验证指定模块权限动作
        /// </summary>
        public bool ActionValidate(IList<string> roleIdList, string moduleId, string action)
        {
            if (string.Equals(action, "OperateHomePageAuthorization", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                if (roleIdList == null || roleIdList.Count == 0)
                {
                    return false;
                }
                var user = base.UserIdentity;
                if (string.IsNullOrWhiteSpace(user.orgId)) return false;
                var authorizeActionModelList = QueryRoleAuthorizeActionModelByRole(roleIdList, user.orgId);
                // Narrows the grants to the requested module, comparing module ids without regard
                // to case.
                authorizeActionModelList = authorizeActionModelList.FindAll(t => t.ModuleId.Equals(moduleId, System.StringComparison.OrdinalIgnoreCase));
                foreach (var model in authorizeActionModelList)
                {
                    if (!string.IsNullOrEmpty(model.EnCode))
                    {
                        string[] strpermission = model.EnCode.Split('?');
                        // Uses the same prefix-before-'?' rule as the other overload.
                        if (strpermission[0].Equals(action, System.StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取角色权限
        /// </summary>
        private List<AuthorizeActionModel> QueryRoleAuthorizeActionModelByRole(IList<string> roles, string orgId)
        {
            List<AuthorizeActionModel> list = new List<AuthorizeActionModel>();
            // Takes active modules (zt "1") that are either shared (null OrganizeId) or belong
            // to this organisation. Modules of other organisations never count.
            var modules = _ModulesRepo.IQueryable(t => t.zt == "1" && (t.OrganizeId == null || t.OrganizeId == orgId)).ToList();
            var moduleIds = modules.Select(p => p.ModuleId).ToList();
            // Keeps active grants held by any of the given roles whose ItemId is one of the
            // allowed module ids, so ItemId is read as a module id.
            var roleAuthorizeList = _RoleAuthorizeRepo.IQueryable(t => t.zt == "1" && roles.Contains(t.RoleId) && moduleIds.Contains(t.ItemId)).ToList();
            foreach (var item in roleAuthorizeList)
            {
                // Each grant yields one model, so two roles granting the same module give
                // duplicate entries. The callers stop at the first match, so duplicates don't
                // change the result.
                var module = modules.Find(t => t.ModuleId == item.ItemId);
                if (module != null)
                {
                    list.Add(new AuthorizeActionModel { ModuleId = module.ModuleId, EnCode = module.EnCode });
                }
            }
            return list;
        }
    }
}
