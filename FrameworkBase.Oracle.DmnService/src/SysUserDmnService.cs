/*
 * Authenticates users against salted MD5 hashes, locking an account after repeated failures; it
 * also reads a user's linked staff, pages users with their organization name, and creates or
 * updates users. Login reads the active user row, then its logon row, and on a wrong password
 * counts recent web log results to decide whether to lock. Creating a user inserts the user, a
 * logon row with a fresh salt and, if found, a role link, all committed together in one
 * transaction. An update logs a field change record after the commit. The lockout window and
 * failure limit are static and shared by every instance.
 */
using Newtouch.Infrastructure.EF;
using FrameworkBase.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBase.Domain.Entity;
using System.Linq.Expressions;
using Newtouch.Core.Common;
using Newtouch.Tools;
using FrameworkBase.Domain.IRepository;
using Newtouch.Common;
using Newtouch.Core.Common.Exceptions;
using FrameworkBase.Domain.ValueObjects;
using Newtouch.Core.Common.Security;
using FrameworkBase.Domain.IDomainServices;
using Oracle.ManagedDataAccess.Client;

namespace FrameworkBase.Oracle.DmnService
{
    public sealed class SysUserDmnService : DmnServiceBase, ISysUserDmnService
    {
        private readonly ISysUserRepo _sysUserRepo;
        private readonly ISysUserLogOnRepo _sysUserLogOnRepo;
        private readonly ISysLogRepo _sysLogRepo;

        /// <summary>
        /// Length in minutes of the window in which past login results are counted; set once in the
        /// static constructor.
        /// </summary>
        private static readonly int timeoutMinute;
        /// <summary>
        /// Number of failed logins in a row that locks the account; only the errorTimes - 1 newest
        /// log entries are read, and the current attempt makes up the last one.
        /// </summary>
        private static readonly int errorTimes;

        /// <summary>
        /// Each setting starts from a default, 60 minutes and 3 attempts, which is then passed
        /// through ObtainSysSetting; this runs once, before the type is first used.
        /// </summary>
        static SysUserDmnService()
        {
            timeoutMinute = 60;
            timeoutMinute = timeoutMinute.ObtainSysSetting();
            errorTimes = 3;
            errorTimes = errorTimes.ObtainSysSetting();
        }

        #region 构造函数和属性
        public SysUserDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }
        #endregion

        #region 扩展方法

        /// <summary>
        /// 验证用户登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public SysUserEntity CheckLogin(string username, string password)
        {
            //首先确认该账户是否存在
            var userEntity = _sysUserRepo.FindEntity(p => p.Account == username && p.zt == "1");
            // An unknown or inactive account gets the same message as a wrong password, so the
            // response does not tell which part failed.
            if (userEntity != null)
            {
                var logonEntity = _sysUserLogOnRepo.FindEntity(p => p.UserId == userEntity.Id);
                if (logonEntity == null)
                {
                    throw new FailedException("账户或密码错误");
                }
                // DeleteMark on the logon row acts as the lock flag; once set, even a correct
                // password is refused, and nothing in this method clears it.
                if (logonEntity?.DeleteMark == true)
                {
                    throw new FailedException(
                        $"由于您连续 {errorTimes} 次密码输入错误，账户已被锁定，请联系管理员！");
                }
                // The password argument is lowercased, joined with the stored salt, lowercased
                // again and hashed to 32 lowercase hex characters. SubmitForm stores MD5(lowercase
                // MD5(plain) + salt), so this matches only when the argument is the 32-character
                // MD5 of the plain password.
                if (DESProvider.Md5Encrypt((password.ToLower() + logonEntity.Salt).ToLower(), 32).ToLower() == logonEntity.UserPassword)
                {
                    if (logonEntity.LastVisit.HasValue)
                    {
                        // The old LastVisit moves to PreviousVisit before it is overwritten; on a
                        // first login PreviousVisit is left as it was.
                        logonEntity.PreviousVisit = Convert.ToDateTime(logonEntity.LastVisit);
                    }
                    logonEntity.LastVisit = DateTime.Now;
                    // A successful login resets the stored error count to zero.
                    logonEntity.ErrorTimes = 0;
                    _sysUserLogOnRepo.Update(logonEntity, ignoreNullValue: true);
                    return userEntity;
                }

                // Only log entries newer than now minus timeoutMinute count; with the default 60,
                // entries older than one hour are ignored.
                var errorDateTime = DateTime.Now.AddMinutes(-timeoutMinute);
                // Reads the Result of the newest errorTimes - 1 web log entries for this account
                // inside the window; with errorTimes 3 that is the last two.
                var LastPwdErrorTimes = _sysLogRepo.IQueryable().Where(p => p.Type == "web" && p.Account == username
                                     && p.CreateTime > errorDateTime)
                                     .OrderByDescending(p => p.CreateTime)
                                     .Take(errorTimes - 1)
                                     .Select(p => p.Result).ToList();
                // Fewer entries than errorTimes - 1 inside the window is not enough history to
                // lock, so only the plain error is thrown.
                if (LastPwdErrorTimes.Count == errorTimes - 1)
                {
                    // Locks only when none of those entries has Result true; a null Result counts
                    // as not successful. With errorTimes 3, two logged failures plus this one lock
                    // the account, while one logged success among them prevents it.
                    if (!LastPwdErrorTimes.Any(p => p == true))
                    {
                        // The lock is saved before the exception is thrown, so it persists even
                        // though the caller sees a failure.
                        logonEntity.DeleteMark = true;
                        logonEntity.Modify(null);
                        _sysUserLogOnRepo.Update(logonEntity, ignoreNullValue: true);
                        throw new FailedException(
                            $"由于您连续 {errorTimes} 次密码输入错误，账户已被锁定，请联系管理员！");
                    }
                }
                throw new FailedException("账户或密码错误");
            }
            else
            {
                throw new FailedException("账户或密码错误");
            }
        }

        /// <summary>
        /// 通过userId获取关联person
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <returns></returns>
        public IList<SysStaffEntity> GetStaffListByUserId(string userId)
        {
            // Returns staff linked to the user through sys_userstaff, keeping only rows with
            // rycbcsbz 'N' and zt '1'; userId fills the :userId bind variable.
            var sql = @"select a.* from sys_staff a 
                    join sys_userstaff b on a.id=b.staff_id and b.user_id=:userId 
                    where a.rycbcsbz='N' and a.zt='1'";
            var list = FindList<SysStaffVO>(sql,
                       new OracleParameter("userId", userId))
                       .Select(p =>
                       {
                           SysStaffEntity entity = new SysStaffEntity();
                           entity.Title = p.Title;
                           entity.Id = p.Id;
                           entity.Zgxklb = p.Zgxklb;
                           entity.Bzlb = p.Bzlb;
                           entity.CreateUser = p.CreateUser;
                           entity.UpdateUser = p.UpdateUser;
                           entity.SrcSysId = p.SrcSysId;
                           // The numeric DeleteMark becomes a nullable bool: 1 gives true, 0 gives
                           // false, and anything else, null included, gives null.
                           entity.DeleteMark = p.DeleteMark == 1 ? true : (p.DeleteMark == 0 ? false : (bool?)null);
                           entity.DeleteTime = p.DeleteTime;
                           entity.DeleteRemark = p.DeleteRemark;
                           entity.Rybm = p.Rybm;
                           entity.Xm = p.Xm;
                           entity.Py = p.Py;
                           entity.Xb = p.Xb;
                           entity.Sfzjh = p.Sfzjh;
                           entity.Bysj = p.Bysj;
                           entity.Byyx = p.Byyx;
                           entity.Xxxgrq = p.Xxxgrq;
                           entity.Rycbcsbz = p.Rycbcsbz;
                           entity.Zt = p.Zt;
                           return entity;
                       });
            // ToList runs the deferred Select, so each row is mapped once, here.
            return list.ToList();
        }

        public IList<SysUserVO> GetPagintionList(Pagination pagination, string keyword = null)
        {
            StringBuilder sql = new StringBuilder();
            // WHERE 1=1 lets the optional keyword filter be appended with AND; the LEFT JOIN keeps
            // users with no matching org, whose orgfullname is then null.
            sql.Append(@"SELECT a.*,b.orgfullname FROM sys_user a                            
                                  LEFT JOIN sys_org b ON a.organizeid = b.orgid WHERE 1=1");
            List<OracleParameter> param = new List<OracleParameter>();
            if (!keyword.IsNullOrEmpty())
            {
                sql.Append(" AND (a.account LIKE :keyword OR a. orgname LIKE :keyword) ");
                // The trimmed keyword is wrapped in % for a contains match on account and orgname,
                // so " adm " becomes "%adm%".
                param.Add(new OracleParameter("keyword", $"%{keyword.Trim()}%"));
            }

            var list = QueryWithPage<SysUserVO>(sql.ToString(), pagination, param.ToArray());
            list.ToList()
                .ForEach(p =>
                {
                    // SfZj 1 gives IsSfZj true, 0 gives false, and any other value gives null, the
                    // same mapping as DeleteMark above.
                    p.IsSfZj = (p.SfZj == 1) ? true : (p.SfZj == 0 ? false : (bool?)null);
                });

            return list;
        }

        public void SubmitForm(SysUserEntity userEntity, SysUserLogOnEntity userLogOnEntity, string keyValue)
        {
            using (var db = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory))
            {
                SysUserEntity oldEntity = null;
                if (!keyValue.IsNullOrEmpty())
                {
                    // On update, the account must be unique among the other rows; excluding
                    // keyValue lets a user keep its own account.
                    if (_sysUserRepo.IQueryable().Any(p => p.Id != keyValue && p.Account == userEntity.Account))
                    {
                        throw new FailedException("账户已存在");
                    }
                    // The stored row is read before the update so that the change log after the
                    // commit can compare old and new values.
                    oldEntity = _sysUserRepo.FindEntity(p => p.Id == keyValue);
                    _sysUserRepo.DetacheEntity(oldEntity);
                    userEntity.Modify(keyValue);
                    db.Update(userEntity, ignoreNullValue: true);
                }
                else
                {
                    // On insert, any row with the same account, active or not, blocks creation.
                    if (_sysUserRepo.IQueryable().Any(p => p.Account == userEntity.Account))
                    {
                        throw new FailedException("账户已存在");
                    }
                    userEntity.Create();
                    userLogOnEntity.UserId = userEntity.Id;
                    // The salt is the 16-character lowercase MD5 of a new GUID made on each
                    // insert.
                    userLogOnEntity.Salt = DESProvider.Md5Encrypt(Guid.NewGuid().ToString(), 16).ToLower();
                    // The submitted plain password is replaced by MD5(lowercase MD5(password) +
                    // salt), all in lowercase hex; CheckLogin compares against this value.
                    userLogOnEntity.UserPassword = DESProvider.Md5Encrypt((DESProvider.Md5Encrypt(userLogOnEntity.UserPassword, 32).ToLower() + userLogOnEntity.Salt).ToLower(), 32).ToLower();
                    userLogOnEntity.Create();
                    db.Insert(userEntity);
                    db.Insert(userLogOnEntity);
                    //新增关联角色
                    var userRoleName = "租户管理员";
                    if (userRoleName.IsNotNullOrEmpty())
                    {
                        // Links the new user to the active role whose Code equals the fixed text;
                        // if there is no such role, the user is created without a role.
                        var roleEntity = db.IQueryable<SysRoleEntity>().Where(p => p.Code == userRoleName && p.zt == "1").FirstOrDefault();
                        if (roleEntity != null)
                        {
                            var role = new SysUserRoleEntity();
                            role.UserId = userEntity.Id;
                            role.RoleId = roleEntity.Id;
                            role.Create();
                            db.Insert(role);
                        }
                    }
                }
                // The user, logon and role rows, or the update, are committed together; the change
                // log below runs only after this commit returns.
                db.Commit();
                if (oldEntity != null)
                {
                    // Only updates write a change record, comparing the stored row with the
                    // submitted entity under the user table's name.
                    AppLogger.WriteEntityChangeRecordLog(oldEntity, userEntity, Newtouch.Infrastructure.EF.IEntity<SysUserEntity>.GetTableName(), oldEntity.Id, null, null);
                }
            }
        }

        public IList<SysUserStaffVO> GetSatffVOList()
        {
            // The LEFT JOINs keep every user: one with no linked staff comes back with null staff
            // columns, and one with several staff appears once per link.
            var sql = @"SELECT b.*, staff.*, USR.*
                	FROM sys_user USR
                LEFT JOIN sys_userstaff b ON USR.ID = b.user_id
                LEFT JOIN sys_staff staff ON b.staff_id = staff.ID";
            return FindList<SysUserStaffVO>(sql);
        }
        #endregion
    }
}
