/*
 * Declares staff domain operations: saving a staff entity, optionally as a login user, setting a
 * staff member's duty ids, and a paged, keyword-filtered query that returns SysStaffVO rows.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.ValueObjects;
using Newtouch.Core.Common;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface ISysStaffDmnService
    {
        void SubmitForm(SysStaffEntity entity, string keyValue, bool asLoginUser);
        void UpdateStaffDuty(string staffId, string[] dutyIdList);
        IList<SysStaffVO> GetPaginationStaffList(Pagination pagination, string keyword);
    }
}
