/*
 * Reads and replaces the staff bindings of one user account in the sys_user_staff table. Saving
 * checks each requested staff ID against other accounts first, then deletes and reinserts the
 * user's rows in one transaction.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.Oracle.Repository
{
    /// <summary>
    /// sys_user_staff-员工账号表的应用类
    /// </summary>
    public sealed class SysUserStaffRepo:RepositoryBase<SysUserStaffEntity>, ISysUserStaffRepo
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="databaseFactory">传入数据库工厂操作类</param>
        public SysUserStaffRepo(Infrastructure.IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }


        /// <summary>
        /// Returns the staff IDs bound to the given user through a parameterised Oracle query.
        /// </summary>
        public IList<string> GetStaffIdListByUserId(string userId)
        {
            string sql = "select a.staff_id from sys_user_staff a where a.user_id =:user_id";
            return FindList<string>(sql, new global::Oracle.ManagedDataAccess.Client.OracleParameter("user_id", userId));
        }

        /// <summary>
        ///  保存员工账号
        /// </summary>
        /// <param name="userId">账号ID</param>
        /// <param name="staffIds">员工ID，多个逗号拼接</param>
        public void SubmitUserStaff(string userId, string staffIds)
        {
            using (var db = new Infrastructure.EFDbTransaction(this._databaseFactory))
            {
                // A null or empty list yields no IDs, so the user ends with no bindings; e.g.
                // "a,,b,a" gives a and b.
                var staffIdArr = (staffIds ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Distinct();

                //判断一个员工只能绑定一个账号
                foreach (var staffId in staffIdArr)
                {
                    // Runs before the delete, so a conflict throws with nothing changed; the
                    // user's own rows do not count.
                    if (db.FindEntity<SysUserStaffEntity>(p => p.UserId != userId && p.StaffId == staffId) != null)
                    {
                        throw new Newtouch.Core.Common.Exceptions.FailedException("一名员工只能绑定一个账号");
                    }
                }

                // Clears the user's current bindings so the inserted set replaces them.
                db.Delete<SysUserStaffEntity>(p => p.UserId == userId);

                foreach (var staffId in staffIdArr)
                {
                    var entity = new SysUserStaffEntity
                    {
                        Id = Guid.NewGuid().ToString(),
                        UserId = userId,
                        StaffId = staffId
                    };
                    entity.Create();
                    db.Insert(entity);
                }
                // Commit comes after every insert, so all steps land together.
                db.Commit();
            }

        }
    }
}
