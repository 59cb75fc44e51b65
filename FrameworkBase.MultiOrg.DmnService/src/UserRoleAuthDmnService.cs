/*
 * Manages roles, their permission grants and the links between users and roles. Each write method
 * opens an EFDbTransaction, issues its deletes and inserts, and commits once at the end.
 * SubmitRole and SubmitRoleUser replace the whole set of grants or members. UpdateUserRole changes
 * only the differences within one organisation.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 角色服务
    /// </summary>
    public sealed class UserRoleAuthDmnService : DmnServiceBase, IUserRoleAuthDmnService
    {
        private readonly ISysRoleRepo _sysRoleRepo;

        /// <summary>
        /// 获取用户角色列表(指定机构下的角色)
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="orgId">机构Id</param>
        public IList<SysRoleEntity> GetUserRoleList(string userId, string orgId)
        {
            // The OrganizeId condition leaves out roles of other organisations that are assigned
            // to the same user.
            return FindList<SysRoleEntity>("select r.* from SysRole r join SysUserRole ur on ur.RoleId = r.Id where ur.UserId = @userId and r.OrganizeId = @orgId",
                new SqlParameter("@userId", userId), new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// 保存角色表单（新增、修改）
        /// </summary>
        public void SubmitRole(SysRoleEntity roleEntity, string[] permissionIds, string keyValue)
        {
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                if (!string.IsNullOrEmpty(keyValue))
                {
                    // This is the same detach-then-update sequence used for modules. Update goes
                    // through _sysRoleRepo, whose override saves at once.
                    _sysRoleRepo.DetacheEntity(_sysRoleRepo.FindEntity(keyValue));
                    roleEntity.Modify(keyValue);
                    _sysRoleRepo.Update(roleEntity);
                }
                else
                {
                    roleEntity.Create();
                    db.Insert(roleEntity);
                }
                // Every grant of the role is deleted and rebuilt from permissionIds, so the array
                // must be complete. An empty array leaves the role with no grants.
                db.Delete<SysRoleAuthorizeEntity>(p => p.RoleId == roleEntity.Id);
                foreach (var item in permissionIds)
                {
                    // New grants get zt "1", the status that GetMenuList requires.
                    var roleAuthorizeEntity = new SysRoleAuthorizeEntity { RoleId = roleEntity.Id, ItemId = item, zt = "1" };
                    roleAuthorizeEntity.Create();
                    db.Insert(roleAuthorizeEntity);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        public void DeleteRole(string roleId)
        {
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                // The role, its grants and its user links are removed together in one commit.
                db.Delete<SysRoleEntity>(p => p.Id == roleId);
                db.Delete<SysRoleAuthorizeEntity>(p => p.RoleId == roleId);
                db.Delete<SysUserRoleEntity>(p => p.RoleId == roleId);
                db.Commit();
            }
        }

        /// <summary>
        /// 角色用户设置
        /// </summary>
        public void SubmitRoleUser(string roleId, List<FirstSecond> userList)
        {
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                // Members are replaced, not merged: users missing from userList lose the role.
                // Only First of each pair is used, as the user id.
                db.Delete<SysUserRoleEntity>(p => p.RoleId == roleId);
                foreach (var user in userList)
                {
                    var userRole = new SysUserRoleEntity { UserId = user.First, RoleId = roleId };
                    userRole.Create();
                    db.Insert(userRole);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// 根据角色id获取用户
        /// </summary>
        public IList<FirstSecond> GetCurUserIdListByRoleId(string roleId)
        {
            // The left join keeps links whose user is missing from SysUserV, and gives them a null
            // Second.
            return FindList<FirstSecond>("select ur.UserId First, u.Account Second from SysUserRole ur left join SysUserV u on u.Id = ur.UserId where ur.RoleId = @roleId",
                new SqlParameter("@roleId", roleId));
        }

        /// <summary>
        /// 给用户分配角色(更新关系)
        /// </summary>
        public void UpdateUserRole(string userId, string orgId, string[] roleIdList)
        {
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                // Only the links to this organisation's roles are compared, so links to other
                // organisations' roles stay.
                var orgRoleIds = db.IQueryable<SysRoleEntity>().Where(p => p.OrganizeId == orgId).Select(p => p.Id).ToList();
                // existList starts as the current links to this organisation's roles. Each
                // requested id found in it is removed from it, and the links left over are deleted
                // at the end.
                var existList = db.IQueryable<SysUserRoleEntity>().Where(p => p.UserId == userId && orgRoleIds.Contains(p.RoleId)).ToList();
                // Blank and repeated ids are skipped. For example, current {A,B} with requested
                // {B,C,C,""} keeps B, inserts C and deletes A.
                foreach (var roleId in roleIdList.Where(p => !string.IsNullOrEmpty(p)).Distinct())
                {
                    var exist = existList.FirstOrDefault(p => p.RoleId == roleId);
                    if (exist != null)
                    {
                        existList.Remove(exist);
                        continue;
                    }
                    var userRole = new SysUserRoleEntity { UserId = userId, RoleId = roleId };
                    userRole.Create();
                    db.Insert(userRole);
                }
                foreach (var item in existList)
                {
                    db.Delete(item);
                }
                db.Commit();
            }
        }
    }
}
