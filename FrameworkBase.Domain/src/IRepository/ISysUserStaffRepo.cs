/*
 * Declares listing a user's staff ids and saving that user's staff links from one staffIds string.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysUserStaffRepo : IRepositoryBase<SysUserStaffEntity>
    {
        IList<string> GetStaffIdListByUserId(string userId);
        void SubmitUserStaff(string userId, string staffIds);
    }
}
