using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Core.Common;
using System.Collections.Generic;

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
            // The defaults passed here equal the field initializers, so a missing key leaves 60
            // minutes and 3 attempts. Both values are read once per application domain, when this
            // type is first used.
            LockTime = ConfigurationHelper.GetAppConfigIntValue("AccountLockTime", true, 60);
            // This is a count of failed attempts, kept apart from LockTime, which is in minutes.
            // For example, AccountErrorTimes=5 with AccountLockTime=30 means 5 failures and a
            // 30-minute lock.
            ErrorTimes = ConfigurationHelper.GetAppConfigIntValue("AccountErrorTimes", true, 3);
        }

        /// <summary>
        /// 验证登录，兼容用户昵称和登录账号的两种登录方式
        /// </summary>
        /// <param name="username">登录账号或昵称</param>
        /// <param name="password">md5加密后的密码</param>
        /// <returns></returns>
        public SysUserVEntity CheckLogin(string username, string password)
        {
            return null;
        }

        public bool CheckStaffIsBelongDuty(string staffId, string dutyCode)
        {
            return true;

        }

        public string GetLanguageTypeByUserId(string userId)
        {
            return null;
        }

        public IList<SysUserStaffVO> GetSatffVOListByOrg(string orgId, string keyword = null)
        {
            return null;
        }

        /// <summary>
        /// 员工列表
        /// </summary>
        /// <returns></returns>
        public IList<StaffSearchReusltDTO> GetSatffList(string orgId, string keyword = null)
        {
            return null;
        }

        /// <summary>
        /// 根据机构ID及职责Code查找员工，如果传限定职责code如果为空，则会返回所有该机构的这些信息
        /// </summary>
        public List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string dutyCode, string keyword = null)
        {
            return null;
        }

        /// <summary>
        /// 通过职页Code
        /// </summary>
        public List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string keyword = null)
        {
            // A call with two string arguments, such as GetStaffByDutyCode(orgId, x), binds to
            // this overload because it needs no default filled in. So x is taken as keyword, not
            // as dutyCode; pass three arguments or name dutyCode to reach the other overload.
            return null;
        }

        /// <summary>
        /// 根据机构ID查找出员工及其职责数据
        /// </summary>
        public IList<SysStaffDutyComplexVEntity> GetStaffDutyListByOrganizeId(string orgId, string staffId = null)
        {
            return null;
        }

        /// <summary>
        /// 根据机构ID及职责Code查找员工
        /// </summary>
        public List<string> GetStaffIdListByDutyAndParentOrg(string parentOrgId, string dutyCode)
        {
            return null;
        }

        public IList<SysStaffVEntity> GetStaffListByOrg(string orgId)
        {
            return null;
        }


        /// <summary>
        /// 获取员工基础信息
        /// </summary>
        /// <returns></returns>
        public IList<SysStaffVEntity> GetStaffListByUserId(string userId)
        {
            return null;
        }

        /// <summary>
        /// 重置员工密码
        /// </summary>
        public void RevisePassword(string userPassword, string userId)
        {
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
            return null;
        }

        /// <summary>
        /// 获取姓名通过帐户
        /// </summary>
        public string GetNameByAccount(string account, string orgId)
        {
            return null;
        }

        /// <summary>
        /// 获取用户所属科室
        /// </summary>
        public List<SysDepartmentVEntity> SelectUserDepartment(string userCode, string organizeId)
        {
            return null;
        }

        /// <summary>
        /// 微软SSO员工信息匹配
        /// </summary>
        public SysUserVEntity MsSsoLogin(string msEmaile, string organizeId)
        {
            return null;
           
        }

        /// <summary>
        /// 微软SSO登录(老客化程序用法)
        /// </summary>
        public SysUserVEntity MsSso(string account, string pwd)
        {
            return null;
        }
    }

}
