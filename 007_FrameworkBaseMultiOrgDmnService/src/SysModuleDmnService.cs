using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.DmnService;
using Newtouch.Core.Common;
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 菜单服务
    /// </summary>
    public sealed class SysModuleDmnService : DmnServiceBase, ISysModuleDmnService
    {
        /// <summary>
        /// 获得菜单列表
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public IList<SysModuleEntity> GetMenuListByOrg(string orgId)
        { 
            return null;
        }

        /// <summary>
        /// 保存菜单表单
        /// </summary>
        /// <param name="moduleEntity">菜单实体</param>
        /// <param name="keyValue">菜单主键值</param>
        /// <returns></returns>
        public void SubmitForm(SysModuleEntity moduleEntity, string keyValue)
        { 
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
            return null;
        }

        /// <summary>
        /// 删除菜单操作
        /// </summary>
        public void DeleteModule(string moduleId)
        {
        }
    }
}
