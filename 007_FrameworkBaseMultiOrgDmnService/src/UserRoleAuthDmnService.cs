using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 角色服务
    /// </summary>
    public sealed class UserRoleAuthDmnService : DmnServiceBase, IUserRoleAuthDmnService
    {
        /// <summary>
        /// 获取用户角色列表(指定机构下的角色)
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="orgId">机构Id</param>
        public IList<SysRoleEntity> GetUserRoleList(string userId, string orgId)
        {
            return null;
        }

        /// <summary>
        /// 保存角色表单（新增、修改）
        /// </summary>
        public void SubmitRole(SysRoleEntity roleEntity, string[] permissionIds, string keyValue)
        {
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        public void DeleteRole(string roleId)
        {
        }

        /// <summary>
        /// 角色用户设置
        /// </summary>
        public void SubmitRoleUser(string roleId, List<FirstSecond> userList)
        {

        }

        /// <summary>
        /// 根据角色id获取用户
        /// </summary>
        public IList<FirstSecond> GetCurUserIdListByRoleId(string roleId)
        {
            return null;
        }

        /// <summary>
        /// 给用户分配角色(更新关系)
        /// </summary>
        public void UpdateUserRole(string userId, string orgId, string[] roleIdList)
        {

        }
    }
}
