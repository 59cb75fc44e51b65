/*
 * Saves staff records, syncs a staff member's duty links and lists staff one page at a time from
 * an Oracle database. SubmitForm updates an existing staff row in place, or inserts a new one in a
 * transaction and can also create a login account, its logon row, a user-staff link and a role
 * link. UpdateStaffDuty compares the wanted duty ids with the stored links and inserts or deletes
 * only the differences in one transaction. GetPaginationStaffList builds raw SQL that joins
 * position names, duty names, the supervisor's name and an app-login flag onto each staff row.
 */
namespace FrameworkBase.Oracle.DmnService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Newtouch.Infrastructure.EF;
    using FrameworkBase.Domain.Entity;
    using FrameworkBase.Infrastructure;
    using FrameworkBase.Domain.IRepository;
    using FrameworkBase.Domain.IDomainServices;
    using Newtouch.Core.Common.Exceptions;
    using Newtouch.Core.Common;
    using FrameworkBase.Domain.ValueObjects;
    using Newtouch.Core.Common.Extension;
    using Newtouch.Common;
    using System.Data.Common;
    using System.Data;
    using Newtouch.Tools;
    using global::Oracle.ManagedDataAccess.Client;

    /// <summary>
    /// 系统人员领域服务层
    /// </summary>
    public sealed class SysStaffDmnService : DmnServiceBase, ISysStaffDmnService
    {
        /// <summary>
        /// Used only by the update path of SubmitForm, for the duplicate-number check and to load
        /// the previous row for the change log.
        /// </summary>
        private readonly ISysStaffRepo _sysStaffRepo;

        /// <summary>
        /// Read outside the transaction in SubmitForm to see whether a login account with the staff
        /// number already exists.
        /// </summary>
        private readonly ISysUserRepo _sysUserRepo;

        /// <summary>
        /// 初始化 <see cref="SysStaffDmnService" /> 类的新实例。
        /// </summary>
        /// <param name="databaseFactory">The database factory.</param>
        public SysStaffDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// 验证人员编号不能重复
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="keyValue"></param>
        /// <param name="asLoginUser">分配为登陆用户</param>
        public void SubmitForm(SysStaffEntity entity, string keyValue, bool asLoginUser)
        {
            // A non-empty keyValue means edit; an empty one means create, and only that branch
            // runs in a transaction.
            if (!keyValue.IsEmpty())
            {
                // The row being edited is left out of the check, so saving a record with its own
                // unchanged number passes.
                if (_sysStaffRepo.IQueryable().Any(t => t.Id != keyValue && t.gh == entity.gh))
                {
                    throw new FailedException("工号已被使用，请检查");
                }

                var old = _sysStaffRepo.FindEntity(keyValue);
                // The loaded old row is detached before the new entity under the same key is
                // updated; the old values then stay available for the change record below.
                _sysStaffRepo.DetacheEntity(old);
                entity.Modify(keyValue);
                _sysStaffRepo.Update(entity);
                // If no row had the key, the update still runs but no change record is written.
                if (old != null)
                {
                    AppLogger.WriteEntityChangeRecordLog(old, entity, Newtouch.Infrastructure.EF.IEntity<SysStaffEntity>.GetTableName(), old.Id);
                }
            }
            else
            {
                var trans = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory).BeginTrans();
                try
                {
                    ////判断工号唯一性
                    if (trans.IQueryable<SysStaffEntity>().Any(t => t.gh == entity.gh))
                    {
                        // Unlike the edit path, every existing row counts here, since the new row
                        // has no id to leave out.
                        throw new FailedException("编号已被使用，请检查");
                    }

                    entity.Create();
                    trans.Insert(entity);
                    /*判断是否生成对应的login账号*/
                    if (asLoginUser && !string.IsNullOrEmpty(entity.gh))
                    {
                        // The account name is taken straight from the staff number. If that
                        // account already exists, the staff row is still inserted but gets no
                        // account or link.
                        var userName = entity.gh;
                        if (!_sysUserRepo.IQueryable().Any(t => t.Account == userName))
                        {
                            SysUserEntity sysUserEntity = new SysUserEntity() { Account = userName };
                            sysUserEntity.Create();
                            SysUserLogOnEntity sysUserLogOnEntity = new SysUserLogOnEntity() { UserPassword = Constants.DefaultPassword };
                            sysUserLogOnEntity.UserId = sysUserEntity.Id;
                            // A random salt is made from a new GUID, so each account gets its own
                            // salt.
                            sysUserLogOnEntity.Salt = Md5Helper.Md5(GuidHelper.NewGuid(), 16).ToLower();
                            // The stored value is a lower-case MD5 of (lower-case MD5 of the
                            // default password + salt).
                            sysUserLogOnEntity.UserPassword =
                                Md5Helper.Md5((Md5Helper.Md5(sysUserLogOnEntity.UserPassword, 32).ToLower() + sysUserLogOnEntity.Salt).ToLower(), 32).ToLower();
                            sysUserLogOnEntity.Create();

                            SysUserStaffEntity userStaff = new SysUserStaffEntity();
                            //用户-人员表
                            userStaff.UserId = sysUserEntity.Id;
                            userStaff.StaffId = entity.Id;
                            userStaff.Create();


                            // The user, logon and link rows are queued on the same transaction as
                            // the staff row, so they are committed together with it.
                            trans.Insert(sysUserEntity);
                            trans.Insert(sysUserLogOnEntity);
                            trans.Insert(userStaff);

                            //用户分配角色
                            string rolecode = ConfigurationHelper.GetAppConfigValue("test", true);
                            if (!string.IsNullOrEmpty(rolecode))
                            {
                                var role = trans.IQueryable<SysRoleEntity>().FirstOrDefault(t => t.Code == rolecode && t.zt == "1");
                                if (role != null)
                                {
                                    SysUserRoleEntity roleEntity = new SysUserRoleEntity();
                                    roleEntity.UserId = sysUserEntity.Id;
                                    roleEntity.RoleId = role.Id;
                                    roleEntity.Create();
                                    trans.Insert(roleEntity);
                                }
                            }
                        }
                    }

                    //提交数据库
                    trans.Commit();
                }
                finally
                {
                    trans?.Dispose();
                }
            }
        }

        /// <summary>
        /// 人员分配职务，一次性移入职务列表
        /// </summary>
        /// <param name="staffId">人员Id</param>
        /// <param name="dutyIdList">职务列表</param>
        public void UpdateStaffDuty(string staffId, string[] dutyIdList)
        {
            List<SysStaffDutyEntity> staffDutyList = new List<SysStaffDutyEntity>();
            // Empty ids and repeated ids are dropped first. For example {B, C, C, ""} becomes {B,
            // C}. An empty array leaves no wanted duties, so every stored link is deleted.
            foreach (var dutyId in dutyIdList.Where(p => !string.IsNullOrEmpty(p)).Distinct())
            {
                SysStaffDutyEntity sysStaffDutyEntity = new SysStaffDutyEntity();
                // Create runs for every wanted id, but rows for duties that are already linked are
                // never inserted.
                sysStaffDutyEntity.Create();
                sysStaffDutyEntity.StaffId = staffId;
                sysStaffDutyEntity.DutyId = dutyId;
                sysStaffDutyEntity.Sort = "0";
                staffDutyList.Add(sysStaffDutyEntity);
            }

            Newtouch.Infrastructure.EF.EFDbTransaction trans = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory).BeginTrans();

            try
            {
                List<SysStaffDutyEntity> oldList = trans
                    .IQueryable<SysStaffDutyEntity>()
                    .Where(p => p.StaffId == staffId).ToList();

                // Old links {A, B} and wanted {B, C}: B is matched and kept as its original row, C
                // is inserted, and A is left in oldList and deleted below.
                for (int i = 0; i < staffDutyList.Count; i++)
                {
                    if (oldList.Any(p => p.DutyId == staffDutyList[i].DutyId))
                    {
                        // Only the first matching old row is taken off the list, so an extra
                        // stored row for the same duty stays in oldList and is deleted.
                        oldList.Remove(oldList.Where(p => p.DutyId == staffDutyList[i].DutyId).First());
                        continue;
                    }
                    else
                    {
                        trans.Insert(staffDutyList[i]);
                    }
                }

                foreach (SysStaffDutyEntity item in oldList)
                {
                    trans.Delete(item);
                }

                trans.Commit();
            }
            finally
            {
                trans?.Dispose();
            }
        }

        /// <summary>
        /// 分页获取人员列表.
        /// </summary>
        /// <param name="pagination">分页查询条件.</param>
        /// <param name="keyword">关键字.</param>
        /// <returns>人员列表.</returns>
        public IList<SysStaffVO> GetPaginationStaffList(Pagination pagination, string keyword)
        {
            StringBuilder builder = new StringBuilder();
            // LISTAGG joins each staff member's position names and duty names into comma-separated
            // text, sorted by name. The supervisor name comes from a self-join. T4 yields one row
            // per staff id, with the user-staff ISONLYLOGIN value defaulted to 0 when there is no
            // link. WHERE 1 = 1 lets optional conditions start with AND.
            builder.Append(@"SELECT H.*,T1.NAME AS ZHWZMC,T2.NAME AS ZWMC,STAFF2.NAME AS SUPERVISOR_NAME,NVL(T4.ISAPPONLYLOGIN, 0) AS ISAPPONLYLOGIN FROM Sys_Staff H LEFT OUTER JOIN (SELECT STAFF_ID, LISTAGG(P.NAME, ',') WITHIN GROUP (ORDER BY P.NAME) AS NAME
                                            From Sys_Staff_Position SP INNER JOIN Sys_Position P ON SP.POSITION_ID=P.ID
                                            where STAFF_ID = STAFF_ID GROUP BY STAFF_ID ) T1 ON H.ID= T1.STAFF_ID 
                                            LEFT OUTER JOIN (SELECT T11.STAFF_ID, LISTAGG(T12.NAME, ',') WITHIN GROUP (ORDER BY T12.NAME) AS NAME
                                            From Sys_Staff_Duty T11 INNER JOIN Sys_Duty T12 ON T11.DUTY_ID = T12.ID where T11.STAFF_ID = STAFF_ID GROUP BY T11.STAFF_ID ) T2 ON H.ID = T2.STAFF_ID
                                            LEFT OUTER JOIN SYS_STAFF STAFF2 ON H.SUPERVISOR_ID = STAFF2.ID
                                            LEFT OUTER JOIN (
                                                SELECT S1.ID,nvl(S2.ISAPPLOGIN,0) ISAPPONLYLOGIN FROM (
                                                    SELECT U1.ID FROM SYS_STAFF U1
                                                )S1
                                                LEFT JOIN (
                                                    SELECT T21.STAFFID STAFF_ID,T21.ISONLYLOGIN ISAPPLOGIN,T22.ISONLYLOGIN ISAPPONLYLOGIN FROM SYS_USER_STAFF T21
                                                    LEFT JOIN SYS_USERLOGON T22 on T21.USERID=T22.USERID
                                                )S2 ON S1.ID=S2.STAFF_ID
                                            ) T4 ON H.ID = T4.ID WHERE 1 =1  ");

            List<DbParameter> parameters = new List<DbParameter>();
            if (!keyword.IsEmpty())
            {
                // One bound value matches staff number, name, TEL or PHONE as a substring.
                builder.Append(" AND (H.GH LIKE :GH OR H.NAME LIKE :GH OR H.TEL LIKE :GH OR H.PHONE LIKE :GH)");
                // The keyword is trimmed and wrapped in wildcards, so " 01 " becomes "%01%".
                parameters.Add(new OracleParameter(":GH", "%" + keyword.Trim() + "%"));
            }

            // The paging and the count are left to the base class's QueryWithPage.
            IList<SysStaffVO> result = QueryWithPage<SysStaffVO>(builder.ToString(), pagination, parameters?.ToArray());
            // The numeric flag is turned into a nullable bool: 1 → true, 0 → false, any other
            // value → null.
            result.ToList().ForEach(p => p.IsAppConfig = p.IsAppOnlyLogin == 1 ? true : p.IsAppOnlyLogin == 0 ? false : (bool?)null);
            return result;
        }
    }
}
