/*
 * Declares user domain operations: checking a username and password to get a SysUserEntity, and
 * listing one user's staff. It also covers paging users by an optional keyword, saving a user
 * together with its log-on record, and listing user-staff pairs.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.ValueObjects;
using Newtouch.Core.Common;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface ISysUserDmnService
    {
        SysUserEntity CheckLogin(string username, string password);
        IList<SysStaffEntity> GetStaffListByUserId(string userId);
        IList<SysUserVO> GetPagintionList(Pagination pagination, string keyword = null);
        void SubmitForm(SysUserEntity userEntity, SysUserLogOnEntity userLogOnEntity, string keyValue);
        IList<SysUserStaffVO> GetSatffVOList();
    }
}
