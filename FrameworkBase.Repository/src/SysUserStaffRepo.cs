/*
 * Replaces the set of staff codes linked to a user in the SysUserStaff table and reads that set
 * back with a raw SQL query. A submission runs in one transaction: it first rejects any code
 * already linked to another user, then deletes the user's current links and inserts one row per
 * distinct code.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure;

namespace FrameworkBase.Repository
{
    public sealed class SysUserStaffRepo : RepositoryBase<SysUserStaffEntity>, ISysUserStaffRepo
    {
        public SysUserStaffRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }


        /// <summary>
        /// 根据UserId获取关联的StaffIdList
        /// </summary>
        /// <returns></returns>
        public IList<string> GetStaffIdListByUserId(string userId)
        {
            var sql = "select StaffId from SysUserStaff where UserId=@UserId";
            return FindList<string>(sql, new SqlParameter("@UserId", userId));
        }

        public void SubmitUserStaff(string userId, string staffIds)
        {
            // For example, "a,,b,a" yields a and b, while a null or empty string yields no codes,
            // so the submission simply clears the user's links.
            var ids = (staffIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Distinct();

            using (var trans = new EFDbTransaction(_databaseFactory))
            {
                //检查重复
                foreach (var staffId in ids)
                {
                    // A code already linked to another user aborts the whole submission before the
                    // delete runs, so the existing links stay as they were.
                    if (trans.FindEntity<SysUserStaffEntity>(p => p.UserId != userId && p.StaffId == staffId) != null)
                        throw new FailedException($"成员编码[{staffId}]重复");
                }

                // Deleting first makes the call replace the user's set rather than add to it.
                trans.Delete<SysUserStaffEntity>(p => p.UserId == userId);
                foreach (var staffId in ids)
                {
                    SysUserStaffEntity entity = new SysUserStaffEntity();
                    entity.Id = Guid.NewGuid().ToString();
                    entity.UserId = userId;
                    entity.StaffId = staffId;
                    entity.Create();

                    trans.Insert(entity);
                }
                // The delete and all inserts are committed together here.
                trans.Commit();
            }
        }

    }
}
