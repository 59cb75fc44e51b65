/*
 * Reads, saves and deletes menu modules through the module repository, and reads role grants from
 * the role-authorize repository to narrow the menus an ordinary user sees. Saving updates when a
 * key is given and inserts otherwise. Deletion is refused while any module names this one as its
 * parent. Both list methods order by SortCode.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.DmnService;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 菜单服务
    /// </summary>
    public sealed class SysModuleDmnService : DmnServiceBase, ISysModuleDmnService
    {
        private readonly ISysModuleRepo _sysModuleRepo;
        private readonly ISysRoleAuthorizeRepo _sysRoleAuthorizeRepo;

        /// <summary>
        /// 获得菜单列表
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public IList<SysModuleEntity> GetMenuListByOrg(string orgId)
        { 
            // Modules of every zt status are returned here, unlike GetMenuList, which keeps only
            // zt "1".
            return _sysModuleRepo.IQueryable(p => p.OrganizeId == orgId).OrderBy(p => p.SortCode).ToList();
        }

        /// <summary>
        /// 保存菜单表单
        /// </summary>
        /// <param name="moduleEntity">菜单实体</param>
        /// <param name="keyValue">菜单主键值</param>
        /// <returns></returns>
        public void SubmitForm(SysModuleEntity moduleEntity, string keyValue)
        { 
            if (!string.IsNullOrEmpty(keyValue))
            {
                moduleEntity.ModuleId = keyValue;
                // The stored copy is fetched and passed to DetacheEntity before Update attaches
                // moduleEntity, so the context does not track two instances with the same key.
                _sysModuleRepo.DetacheEntity(_sysModuleRepo.FindEntity(keyValue));
                moduleEntity.Modify(keyValue);
                // The RepositoryBase Update override writes every property except the key,
                // CreatorId, CreateDate and OrganizeId, so values left null on the form overwrite
                // the stored ones.
                _sysModuleRepo.Update(moduleEntity);
            }
            else
            {
                moduleEntity.ModuleId = Guid.NewGuid().ToString();
                moduleEntity.Create();
                _sysModuleRepo.Insert(moduleEntity);
            }
        }

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        /// <param name="orgId">机构id</param>
        /// <param name="roleIdList">角色id列表</param>
        /// <param name="isRoot">是否管理员</param>
        /// <param name="isAdministrator">是否系统管理员</param>
        public IList<SysModuleEntity> GetMenuList(string orgId, IList<string> roleIdList, bool isRoot = false, bool isAdministrator = false)
        {
            // A system administrator gets the valid menus of every organisation, an organisation's
            // administrator all of that organisation's, anyone else those granted to the roles.
            var data = _sysModuleRepo.IQueryable(p => p.zt == "1");
            if (!isAdministrator)
            {
                data = data.Where(p => p.OrganizeId == orgId);
                if (!isRoot)
                {
                    // An ordinary user with no role ids gets null rather than an empty list, so
                    // callers must test for null.
                    if (roleIdList == null) return null;
                    var authData = _sysRoleAuthorizeRepo.IQueryable(p => p.zt == "1" && roleIdList.Contains(p.RoleId)).Select(p => p.ItemId);
                    data = data.Where(p => authData.Contains(p.ModuleId));
                }
            }
            return data.OrderBy(p => p.SortCode).ToList();
        }

        /// <summary>
        /// 删除菜单操作
        /// </summary>
        public void DeleteModule(string moduleId)
        {
            // A child blocks the delete whatever its zt status, so children must be removed first.
            if (_sysModuleRepo.IQueryable().Any(p => p.ParentId == moduleId))
            {
                throw new FailedException("此模块下存在子模块，无法删除！");
            }
            _sysModuleRepo.Delete(p => p.ModuleId == moduleId);
        }
    }
}
