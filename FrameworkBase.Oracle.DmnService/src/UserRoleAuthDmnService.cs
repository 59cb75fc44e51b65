/*
 * Reads a user's active roles from Oracle with a bound parameter, and syncs that user's role-link
 * rows with a submitted set of role IDs in one transaction. IDs that are already linked are kept,
 * new ones are inserted, and leftover links are deleted before the commit.
 */
using System.Data.Common;
using System.Linq;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Infrastructure;
using Oracle.ManagedDataAccess.Client;

namespace FrameworkBase.Oracle.DmnService
{
    /// <summary>
    /// 用户角色授权仓储访问实现类
    /// </summary>
    public sealed class UserRoleAuthDmnService : DmnServiceBase, IUserRoleAuthDmnService
    {
        /// <summary>
        /// 通过构造函数继续类初始化
        /// </summary>
        /// <param name="databaseFactory"></param>
        public UserRoleAuthDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
        /// <summary>
        /// 获取用户拥有的角色
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
         public System.Collections.Generic.IList<SysRoleEntity> GetUserRoleList(string userId)
         {
             // The subquery takes role IDs from the user's link rows whose DELETEMARK is '0'. The
             // outer query also keeps only roles whose own DELETEMARK is '0'. The :userId bind
             // variable is filled by the OracleParameter named userId.
             string sqlText = string.Format(@"select * from SYS_ROLE role where role.ROLEID in (select urole.ROLEID from SYS_USERROLE urole where urole.USERID=:userId and urole.DELETEMARK = '0') and role.DELETEMARK = '0'");
             return base.FindList<SysRoleEntity>(sqlText,new DbParameter[] { new OracleParameter("userId", userId) });             
         }
        /// <summary>
        /// 保存用户角色关系
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="roleIdList"></param>
         public void UpdateUserRole(string userId, string[] roleIdList)
         {
             var userRoleList = new System.Collections.Generic.List<SysUserRoleEntity>();
             // Null or empty IDs are skipped and duplicates are collapsed, so {"A","","A","B"}
             // builds exactly two new rows, one for A and one for B.
             foreach (var roleId in roleIdList.Where(p => !string.IsNullOrEmpty(p)).Distinct())
             {
                 var userRole = new SysUserRoleEntity();
                 userRole.Create();
                 userRole.UserId = userId;
                 userRole.RoleId = roleId;
                 userRole.SortCode = "1";
                 userRoleList.Add(userRole);
             }

             using (var db = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory).Begin())
             {
                 var query = db.IQueryable<Domain.Entity.SysUserRoleEntity>();
                 // All of the user's link rows are loaded here; only those not deleted keep a role.
                 var existRoleList = query.Where(p => p.UserId == userId).ToList();
                 for (int i = 0; i < userRoleList.Count; i++)
                 {
                     // Removing each matched entry leaves existRoleList holding only links that
                     // were not submitted. For example, existing {A,C} and submitted {A,B} keep A,
                     // insert B and delete C.
                     if (existRoleList.Any(p => p.RoleId == userRoleList[i].RoleId && !p.IsDeleted))
                     {
                         existRoleList.Remove(existRoleList.Where(p => p.RoleId == userRoleList[i].RoleId && !p.IsDeleted).First());
                     }
                     else
                     {
                         db.Insert(userRoleList[i]);
                     }
                 }
                 foreach (var item in existRoleList)
                 {
                     db.Delete(item);
                 }
                 db.Commit();

             }
         }
    }
}
