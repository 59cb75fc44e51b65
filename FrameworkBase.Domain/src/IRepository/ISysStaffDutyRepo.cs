/*
 * Declares listing the staff-duty link rows that belong to one staff id.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysStaffDutyRepo : IRepositoryBase<SysStaffDutyEntity>
    {
        IList<SysStaffDutyEntity> GetListByStaffId(string staffId);
    }
}
