/*
 * Serves login checks and lookups of users, staff, duties and departments, mostly as parameterized
 * SQL run through the base class's FirstOrDefault, FindList and QueryWithPage. CheckLogin and
 * RevisePassword share one scheme: the client's MD5 of the password is joined to a per-user secret
 * key and hashed again, and the result is kept on the log-on row. CheckLogin also keeps a failure
 * counter on that row, using the LockTime and ErrorTimes values read once in the static
 * constructor. In the keyword filters an empty string means no filter.
 */
using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using Newtouch.Tools;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 系统用户领域服务  依据DDD原则，单一领域一个Service
    /// 特别注意：Sql中如果有SUB_ORG_ID这个列，则表示用户只能在自己所在的机构内查询账号，如果没有，那么作为机构管理账号，可查询所有机构的账号
    /// </summary>
    public sealed class SysUserDmnService : DmnServiceBase, ISysUserDmnService
    {
        /// <summary>
        /// 账号密码错误次数锁住时间(分钟)
        /// </summary>
        private static int LockTime = 60;

        /// <summary>
        /// 错误次数限额
        /// </summary>
        private static int ErrorTimes = 3;

        /// <summary>
        /// 账号密码错误次数锁住时间(分钟)
        /// </summary>
        static SysUserDmnService()
        {
            // The defaults passed here are the field initializers, so a missing key leaves 60
            // minutes and 3 attempts. Both values are read once per application domain, when this
            // type is first used.
            LockTime = ConfigurationHelper.GetAppConfigIntValue("AccountLockTime", true, LockTime);
            // This is a count of failed attempts, kept apart from LockTime, which is in minutes.
            // For example, AccountErrorTimes=5 with AccountLockTime=30 means 5 failures and a
            // 30-minute lock.
            ErrorTimes = ConfigurationHelper.GetAppConfigIntValue("AccountErrorTimes", true, ErrorTimes);
        }

        /// <summary>
        /// 验证登录，兼容用户昵称和登录账号的两种登录方式
        /// </summary>
        /// <param name="username">登录账号或昵称</param>
        /// <param name="password">md5加密后的密码</param>
        /// <returns></returns>
        public SysUserVEntity CheckLogin(string username, string password)
        {
            // Either the account or the nickname can be typed at login, and only users with zt '1'
            // can log in. top 1 has no ORDER BY, so if a nickname equals another user's account,
            // the row picked is not fixed.
            var user = FirstOrDefault<SysUserVEntity>("select top 1 * from SysUserV where (Account = @username or NickName = @username) and zt = '1'", new SqlParameter("@username", username));
            if (user == null)
            {
                throw new FailedException("账户不存在，请重新输入");
            }
            // Commit runs inside this block before the wrong-password exception, so the reset,
            // increment or clear of the counter is saved even when login fails.
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                var logOn = db.FindEntity<SysUserLogOnEntity>(p => p.UserId == user.Id);
                // Failures count while each comes within LockTime minutes of the last one; the
                // ErrorTimes-th locks the account until LockTime minutes after it.
                if (logOn.LastErrorTime < DateTime.Now.AddMinutes(-LockTime))
                {
                    logOn.ErrorTimes = 0;
                }
                // With the defaults, three failures within an hour make ErrorTimes 3, so this
                // throws before the password is compared. Once an hour has passed since the last
                // failure, the check above resets the count to 0.
                if (logOn.ErrorTimes >= ErrorTimes)
                {
                    throw new FailedException($"密码连续错误{ErrorTimes}次，账户已被锁定，请{LockTime}分钟后再尝试登录");
                }
                // The incoming MD5 string is lower-cased, joined to the stored secret key and
                // hashed to 32 lower-case hex characters, which is the same value RevisePassword
                // stores.
                var passed = Md5.md5((password.ToLower() + logOn.UserSecretkey).ToLower(), 32).ToLower() == logOn.UserPassword;
                // Success clears the count and LastErrorTime. A failure adds one to the count,
                // with null taken as 0, and stamps the time that starts the LockTime window.
                logOn.ErrorTimes = passed ? 0 : logOn.ErrorTimes.GetValueOrDefault() + 1;
                logOn.LastErrorTime = passed ? null : DateTime.Now;
                db.Commit();
                if (!passed)
                {
                    throw new FailedException("密码不正确，请重新输入");
                }
            }
            return user;
        }

        public bool CheckStaffIsBelongDuty(string staffId, string dutyCode)
        {
            // count(1) always yields one row, so the result is true when at least one
            // StaffId-DutyCode link exists.
            return FirstOrDefault<int>("select count(1) from SysStaffDuty where StaffId = @staffId and DutyCode = @dutyCode",
                new SqlParameter("@staffId", staffId), new SqlParameter("@dutyCode", dutyCode)) > 0;

        }

        public string GetLanguageTypeByUserId(string userId)
        {
            // Returns null when no user has this id or when the user's LanguageType is null.
            return FirstOrDefault<string>("select LanguageType from SysUserV where Id = @userId", new SqlParameter("@userId", userId));
        }

        public IList<SysUserStaffVO> GetSatffVOListByOrg(string orgId, string keyword = null)
        {
            // Only users linked to staff through SysUserStaff appear, and a user with several
            // staff links appears once for each link.
            var sql = @"select u.Id UserId, u.Account, s.StaffId, s.gh, s.Name StaffName from SysUserV u
                        join SysUserStaff us on us.UserId = u.Id join V_Sys_StaffInfo s on s.StaffId = us.StaffId
                        where u.OrganizeId = @orgId and (@keyword = '' or s.gh like '%' + @keyword + '%' or s.Name like '%' + @keyword + '%')";
            // A null keyword becomes '', which the SQL reads as no filter. Any other keyword
            // matches gh or the name as a substring.
            return FindList<SysUserStaffVO>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@keyword", keyword ?? ""));
        }

        /// <summary>
        /// 员工列表
        /// </summary>
        /// <returns></returns>
        public IList<StaffSearchReusltDTO> GetSatffList(string orgId, string keyword = null)
        {
            var sql = "select StaffId, gh, Name, DepartmentCode from V_Sys_StaffInfo where OrganizeId = @orgId and (@keyword = '' or gh like '%' + @keyword + '%' or Name like '%' + @keyword + '%')";
            return FindList<StaffSearchReusltDTO>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@keyword", keyword ?? ""));
        }

        /// <summary>
        /// 根据机构ID及职责Code查找员工，如果传限定职责code如果为空，则会返回所有该机构的这些信息
        /// </summary>
        public List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string dutyCode, string keyword = null)
        {
            var sql = @"select StaffId, gh, StaffName, DutyCode, DutyName from SysStaffDutyComplexV where OrganizeId = @orgId
                        and (@dutyCode = '' or DutyCode = @dutyCode) and (@keyword = '' or gh like '%' + @keyword + '%' or StaffName like '%' + @keyword + '%')";
            // Null dutyCode and keyword both become '', and each turns off its own condition. So
            // GetStaffByDutyCode(orgId, null, null) lists every duty row of the organisation.
            return FindList<SysDutyStaffVO>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@dutyCode", dutyCode ?? ""), new SqlParameter("@keyword", keyword ?? ""));
        }

        /// <summary>
        /// 通过职页Code
        /// </summary>
        public List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string keyword = null)
        {
            // A call with two string arguments, such as GetStaffByDutyCode(orgId, x), binds to
            // this overload because it needs no default filled in. So x is taken as keyword, not
            // as dutyCode; pass three arguments or name dutyCode to reach the other overload.
            return GetStaffByDutyCode(orgId, null, keyword);
        }

        /// <summary>
        /// 根据机构ID查找出员工及其职责数据
        /// </summary>
        public IList<SysStaffDutyComplexVEntity> GetStaffDutyListByOrganizeId(string orgId, string staffId = null)
        {
            // A staff member with several duties yields several rows. A staffId narrows the result
            // to that person's rows.
            return FindList<SysStaffDutyComplexVEntity>("select * from SysStaffDutyComplexV where OrganizeId = @orgId and (@staffId = '' or StaffId = @staffId)",
                new SqlParameter("@orgId", orgId), new SqlParameter("@staffId", staffId ?? ""));
        }

        /// <summary>
        /// 根据机构ID及职责Code查找员工
        /// </summary>
        public List<string> GetStaffIdListByDutyAndParentOrg(string parentOrgId, string dutyCode)
        {
            // The recursive CTE gathers the parent organisation and all of its descendants through
            // ParentId. For example, parent A with child B and grandchild C searches A, B and C.
            // distinct lists a staff member once even when they hold the duty in two of these.
            var sql = @"with org as (select Id from SysOrganizeV where Id = @parentOrgId union all select o.Id from SysOrganizeV o join org on o.ParentId = org.Id)
                        select distinct StaffId from SysStaffDutyComplexV where DutyCode = @dutyCode and OrganizeId in (select Id from org)";
            return FindList<string>(sql, new SqlParameter("@parentOrgId", parentOrgId), new SqlParameter("@dutyCode", dutyCode));
        }

        public IList<SysStaffVEntity> GetStaffListByOrg(string orgId)
        {
            return FindList<SysStaffVEntity>("select * from V_Sys_StaffInfo where OrganizeId = @orgId", new SqlParameter("@orgId", orgId));
        }


        /// <summary>
        /// 获取员工基础信息
        /// </summary>
        /// <returns></returns>
        public IList<SysStaffVEntity> GetStaffListByUserId(string userId)
        {
            return FindList<SysStaffVEntity>("select s.* from V_Sys_StaffInfo s join SysUserStaff us on us.StaffId = s.StaffId where us.UserId = @userId", new SqlParameter("@userId", userId));
        }

        /// <summary>
        /// 重置员工密码
        /// </summary>
        public void RevisePassword(string userPassword, string userId)
        {
            // The new key and the new hash are saved in one Commit, so the stored password never
            // pairs with an old key.
            using (var db = new EFDbTransaction(_databaseFactory))
            {
                var logOn = db.FindEntity<SysUserLogOnEntity>(p => p.UserId == userId);
                if (logOn == null)
                {
                    // A user with no log-on row gets one. The row is inserted first and filled
                    // below, before the commit.
                    db.Insert(logOn = new SysUserLogOnEntity { UserId = userId });
                }
                // A new 16-character secret key is drawn on every reset, so the same password
                // hashes differently each time.
                logOn.UserSecretkey = Md5.md5(Guid.NewGuid().ToString(), 16).ToLower();
                // The plain password is first hashed into the MD5 form that CheckLogin receives,
                // then salted and hashed again, so the result matches the CheckLogin comparison.
                logOn.UserPassword = Md5.md5((Md5.md5(userPassword, 32).ToLower() + logOn.UserSecretkey).ToLower(), 32).ToLower();
                db.Commit();
            }
        }

        /// <summary>
        /// 用户列表--分页检索
        /// </summary>
        /// <param name="pagination">分页参数</param>
        /// <param name="organizeId">组织机构Id</param>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public IList<SysUserVO> GetPagintionUserList(Pagination pagination, string organizeId, string keyword = null)
        {
            // Paging and the total count are left to QueryWithPage and the pagination object.
            var sql = "select Id, Account, NickName, Name, zt from SysUserV where OrganizeId = @orgId and (@keyword = '' or Account like '%' + @keyword + '%' or Name like '%' + @keyword + '%')";
            return QueryWithPage<SysUserVO>(sql, pagination, new DbParameter[] { new SqlParameter("@orgId", organizeId), new SqlParameter("@keyword", keyword ?? "") });
        }

        /// <summary>
        /// 获取姓名通过帐户
        /// </summary>
        public string GetNameByAccount(string account, string orgId)
        {
            return FirstOrDefault<string>("select Name from SysUserV where Account = @account and OrganizeId = @orgId", new SqlParameter("@account", account), new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// 获取用户所属科室
        /// </summary>
        public List<SysDepartmentVEntity> SelectUserDepartment(string userCode, string organizeId)
        {
            // The staff row is found by job number gh, and its DepartmentCode is matched to BMDM
            // within the same organisation.
            var sql = "select d.* from SysDepartmentV d join V_Sys_StaffInfo s on s.DepartmentCode = d.BMDM and s.OrganizeId = d.orgId where s.gh = @userCode and s.OrganizeId = @orgId";
            return FindList<SysDepartmentVEntity>(sql, new SqlParameter("@userCode", userCode), new SqlParameter("@orgId", organizeId));
        }

        /// <summary>
        /// 微软SSO员工信息匹配
        /// </summary>
        public SysUserVEntity MsSsoLogin(string msEmaile, string organizeId)
        {
            // Only active users of this organisation whose linked staff record has this email
            // qualify. top 1 picks one if several match, and null means no match.
            var sql = @"select top 1 u.* from SysUserV u join SysUserStaff us on us.UserId = u.Id join V_Sys_StaffInfo s on s.StaffId = us.StaffId
                        where s.Email = @email and u.OrganizeId = @orgId and u.zt = '1'";
            return FirstOrDefault<SysUserVEntity>(sql, new SqlParameter("@email", msEmaile), new SqlParameter("@orgId", organizeId));
        }

        /// <summary>
        /// 微软SSO登录(老客化程序用法)
        /// </summary>
        public SysUserVEntity MsSso(string account, string pwd)
        {
            // This runs the full password check, so failure counting and lockout apply on this
            // path too.
            return CheckLogin(account, pwd);
        }
    }

}
