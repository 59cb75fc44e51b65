/*
 * Handles user accounts: sign-in with password check and lockout, user and staff lists, and saving
 * a user with its sign-in record and default role. CheckLogin reads the active user, then its
 * sign-in record, and on a wrong password reads the newest login log rows to decide whether to
 * lock the account. SubmitForm puts every write on one EFDbTransaction and saves them with one
 * SaveChange. The lockout limits are read from SysConstParam once, in the static constructor.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Newtouch.Infrastructure.EF;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Common;
using Newtouch.Tools;
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Infrastructure;
using FrameworkBase.Domain.ValueObjects;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Domain.IDomainServices;

namespace FrameworkBase.DmnService
{
    public sealed class SysUserDmnService : DmnServiceBase, ISysUserDmnService
    {
        private readonly ISysUserRepo _sysUserRepo;
        private readonly ISysUserLogOnRepo _sysUserLogOnRepo;
        private readonly ISysLogRepo _sysLogRepo;
        /// <summary>
        /// Length of the failure window in seconds, as used by AddSeconds in CheckLogin.
        /// </summary>
        private readonly static int LoginPeriod = 60;
        /// <summary>
        /// Number of wrong passwords in the window that locks the account, counting the attempt
        /// being checked.
        /// </summary>
        private readonly static int LoginFailNumber = 3;

        static SysUserDmnService()
        {
            // Static field initializers run before this body, so 60 and 3 are the values passed as
            // the third argument.
            LoginPeriod = SysConstParam.GetValue("LOGIN_LIMIT_PERIOD", true, LoginPeriod);
            LoginFailNumber = SysConstParam.GetValue("LOGIN_FAIL_NUMBER", true, LoginFailNumber);
        }

        public SysUserDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public SysUserEntity CheckLogin(string username, string password)
        {
            // Only active accounts (zt "1") are found, so a disabled account and an unknown one
            // both end in the "does not exist" error.
            SysUserEntity sysUserEntity = _sysUserRepo.FindEntity(m => m.Account == username && m.zt == "1");
            if (sysUserEntity != null)
            {
                var sysUserLogOnEntity = _sysUserLogOnRepo.FindEntity(m => m.UserId == sysUserEntity.Id);
                #region 验证账户是否锁定
                // The lock is tested before the password, so a locked account is refused even with
                // the right password. Nothing in this class clears LockFlag.
                if (sysUserLogOnEntity.LockFlag == true)
                {
                    throw new FailedException($"您的帐户已经被禁用，原因为'账户异常'，请联系管理员解除限制或{LoginPeriod}后再尝试登录");
                }
                #endregion
                #region 密码验证
                // SubmitForm stores md5(lowercase md5(entered password) + secret key). This
                // therefore matches only when password is the 32-character md5 of the entered
                // password, in upper or lower case.
                if (Md5.md5((password.ToLower() + sysUserLogOnEntity.F_UserSecretkey).ToLower(), 32).ToLower() == sysUserLogOnEntity.F_UserPassword)
                {

                    //密码正确，记录登录信息
                    DateTime lastVisitTime = DateTime.Now;
                    int logOnCount = sysUserLogOnEntity.F_LogOnCount.ToInt(0) + 1;
                    if (sysUserLogOnEntity.F_LastVisitTime.HasValue)
                    {
                        sysUserLogOnEntity.F_PreviousVisitTime = Convert.ToDateTime(sysUserLogOnEntity.F_LastVisitTime);
                    }
                    sysUserLogOnEntity.F_LastVisitTime = lastVisitTime;
                    sysUserLogOnEntity.F_LogOnCount = logOnCount;
                    _sysUserLogOnRepo.Update(sysUserLogOnEntity);
                    return sysUserEntity;
                }
                else
                {
                    // Start of the window: with LoginPeriod 60, log rows older than one minute
                    // before now are ignored.
                    DateTime BeforeTime = DateTime.Now.AddSeconds(-LoginPeriod);
                    // Takes the Result of at most LoginFailNumber - 1 of this account's newest
                    // login log rows in the window. The current attempt is not logged here, so
                    // these are earlier attempts.
                    var OperateRecord = _sysLogRepo.IQueryable().Where(s => s.Type == "用户登录" && s.Account == username && s.CreateTime > BeforeTime).OrderByDescending(s => s.CreateTime)
                        .Take(LoginFailNumber - 1).Select(s => s.Result).ToList();
                    // With LoginFailNumber 3, two earlier failed rows in the window plus this
                    // wrong password lock the account, while fewer rows give only the
                    // wrong-password error. With LoginFailNumber 1, Take(0) gives an empty list
                    // and the first wrong password locks.
                    if (OperateRecord.Count == LoginFailNumber - 1)//剩下一次就锁账户
                    {
                        // A null Result counts as a failure, because only true marks a success.
                        if (!OperateRecord.Any(s => s == true))//之前的几次都是fail
                        {
                            sysUserLogOnEntity.LockFlag = true ;
                            sysUserLogOnEntity.Modify(null);
                            _sysUserLogOnRepo.Update(sysUserLogOnEntity);
                            throw new FailedException($"您的帐户已经被禁用，原因为'账户异常'，请联系管理员解除限制或{LoginPeriod}后再尝试登录");
                        }
                    }
                    throw new FailedException("密码不正确，请重新输入");
                }
                #endregion
            }
            throw new FailedException("账户不存在，请重新输入");
        }

        /// <summary>
        /// 根据用户获取员工列表
        /// </summary>
        /// <returns></returns>
        public IList<SysStaffEntity> GetStaffListByUserId(string userId)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@userId",userId)
            };
            var sql = @"select * from Sys_Staff staff join Sys_UserStaff us on staff.id=us.StaffId where us.UserId=@userId";
            return this.FindList<SysStaffEntity>(sql, parameters);
        }

        /// <summary>
        /// 获取用户列表（含门店信息）
        /// </summary>
        /// <returns></returns>
        public IList<SysUserVO> GetPagintionList(Pagination pagination, string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@" SELECT * FROM Sys_User usr ");
            List<SqlParameter> lstParam = new List<SqlParameter>();

            // The keyword is trimmed and wrapped in %, so " ab " becomes "%ab%" and matches any
            // Account or UserName containing "ab". Without a keyword, every user is paged.
            if (!keyword.IsEmpty())
            {
                 strSql.Append(@"  where (usr.Account like @keyword or usr.UserName like @keyword)");
                lstParam.Add(new SqlParameter("@keyword", "%" + keyword.Trim() + "%"));
            }

            return this.QueryWithPage<SysUserVO>(strSql.ToString(), pagination, lstParam.ToArray());
        }
        /// <summary>
        /// 新增、更新
        /// </summary>
        /// <param name="userEntity"></param>
        /// <param name="userLogOnEntity"></param>
        /// <param name="keyValue"></param>
        public void SubmitForm(SysUserEntity userEntity, SysUserLogOnEntity userLogOnEntity, string keyValue)
        {
            // Every write goes through db and is saved together at SaveChange. The duplicate
            // checks throw before any write is added.
            using (var db = new FrameworkBase.Infrastructure.EFDbTransaction(_databaseFactory).BeginTrans())
            {
                SysUserEntity oldModel = null;
                if (!keyValue.IsEmpty())
                {
                    //判断重复
                    if (_sysUserRepo.IQueryable().Any(a => a.Id != keyValue && a.Account == userEntity.Account))
                    {
                        throw new FailedException("账户重复");
                    }

                    oldModel = _sysUserRepo.FindEntity(m => m.Id == keyValue);
                    _sysUserRepo.DetacheEntity(oldModel);
                    userEntity.Modify(keyValue);
                    // On update only the user row is written and userLogOnEntity is not used, so
                    // the stored password and secret key stay unchanged.
                    db.Update(userEntity);
                }
                else
                {
                    //判断重复
                    if (_sysUserRepo.IQueryable().Any(a => a.Account == userEntity.Account))
                    {
                        throw new FailedException("账户重复");
                    }
                    userEntity.Create();
                    userLogOnEntity.UserId = userEntity.Id;
                    // Each new user gets its own secret key: the lowercase 16-character md5 of a
                    // fresh Guid.
                    userLogOnEntity.F_UserSecretkey = Md5.md5(Guid.NewGuid().ToString(), 16).ToLower();
                    // Stores md5(lowercase md5(entered password) + key), which is the form
                    // CheckLogin recomputes from the password it receives.
                    userLogOnEntity.F_UserPassword = Md5.md5((Md5.md5(userLogOnEntity.F_UserPassword, 32).ToLower() + userLogOnEntity.F_UserSecretkey).ToLower(), 32).ToLower();
                    userLogOnEntity.Create();
                    db.Insert(userEntity);
                    db.Insert(userLogOnEntity);

                    //处理新建账户时分配角色：根据参数配置来自动分配（Code=NEW_USER_DEFAULT_ROLE)
                    var roleCode = SysConstParam.GetValue("NEW_USER_DEFAULT_ROLE", true) ;
                    // A default role is added only when the setting has a value that names an
                    // active role (zt "1"). Otherwise the user is created with no role and no
                    // error.
                    if (!roleCode.IsEmpty())
                    {
                        var role = db.IQueryable<SysRoleEntity>().Where(r => r.Code == roleCode && r.zt=="1").FirstOrDefault();
                        if (role != null)
                        {
                            var userRoleRelation = new SysUserRoleEntity
                            {
                                UserId = userEntity.Id,
                                RoleId = role.Id
                            };
                            userRoleRelation.Create();
                            db.Insert(userRoleRelation);
                        }
                    }
                }
                db.SaveChange();
                // The change log is written only for updates, and only after SaveChange has run.
                if (oldModel != null)
                {
                    AppLogger.WriteEntityChangeRecordLog(oldModel, userEntity, Newtouch.Infrastructure.EF.IEntity<SysUserEntity>.GetTableName(), oldModel.Id);
                }

            }
        }


        /// <summary>
        /// 获取员工相关名称列表
        /// </summary>
        /// <returns></returns>
        public IList<SysUserStaffVO> GetSatffVOList()
        {
            var sql = @"SELECT staff.Name StaffName FROM Sys_Staff staff";
            return this.FindList<SysUserStaffVO>(sql);
        }

    }
}
