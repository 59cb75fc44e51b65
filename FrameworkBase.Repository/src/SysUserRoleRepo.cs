/*
 * Reads and rewrites the table that links users to roles. The two lookups run raw SQL against
 * dbo.SysUserRole and return a single id column, leaving out rows flagged IsDeleted or BasicData.
 * SubmitRoleUser replaces a role's whole set of users inside one transaction: it deletes every
 * link for the role, then inserts one link per distinct user id.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.Repository
{
    /// <summary>
    /// 用户角色
    /// </summary>
    public sealed class SysUserRoleRepo : RepositoryBase<FrameworkBase.Domain.Entity.SysUserRoleEntity>, ISysUserRoleRepo
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="databaseFactory">数据上下文</param>
        public SysUserRoleRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
        /// <summary>
        /// 根据角色id获取用户id列表
        /// </summary>
        /// <param name="roleId">角色Id</param>
        /// <returns></returns>
        public IList<string> GetUserIdListByRoleId(string roleId)
        {
            // Links marked as basic data are filtered out, so they never appear here even when not
            // deleted. The role id is passed as an SQL parameter, not joined into the text.
            string sql = "select UserId from dbo.SysUserRole where RoleId=@RoleId and IsDeleted=0 and BasicData=0";
            return FindList<string>(sql, new System.Data.SqlClient.SqlParameter("@RoleId", roleId));
        }

        /// <summary>
        /// 根据用户Id获取角色id列表
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns></returns>
        public IList<string> GetRoleIdListByUserId(string userId)
        {
            string sql = "select RoleId from dbo.SysUserRole where UserId=@UserId and IsDeleted=0 and BasicData=0";
            return FindList<string>(sql, new System.Data.SqlClient.SqlParameter("@UserId", userId));
        }
        /// <summary>
        /// 设置角色用户
        /// </summary>
        /// <param name="roleId">角色Id</param>
        /// <param name="userIds">用户Id（逗号隔开）</param>
        public void SubmitRoleUser(string roleId, string userIds)
        {
            // The delete and all inserts run on the same transaction and only take effect on
            // Commit. If an exception leaves the using block early, Commit is never reached.
            using (var db = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory).BeginTrans())
            {
                // Null or empty input gives no ids, so the role ends up with no users. For
                // example, "a,,b,a" yields a and b: the empty piece is dropped and the duplicate
                // removed. Ids are not trimmed, so " b" and "b" count as different ids.
                var arrUserId = (userIds ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
                // All existing links for the role are removed, including ones that are also in the
                // new list, so each submit fully replaces the set.
                db.Delete<FrameworkBase.Domain.Entity.SysUserRoleEntity>(t => t.RoleId == roleId);
                foreach (var userId in arrUserId)
                {
                    SysUserRoleEntity userRoleEntity = new SysUserRoleEntity()
                    {
                        CreateUserId = Guid.NewGuid().ToString(),
                        RoleId = roleId,
                        UserId = userId
                    };
                    userRoleEntity.Create();
                    db.Insert(userRoleEntity);
                }

                db.Commit();
            }
        }
    }
}
