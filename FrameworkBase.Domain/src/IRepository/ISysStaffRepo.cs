/*
 * Declares the list of valid staff, optionally narrowed by keyword, on top of the generic
 * repository.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysStaffRepo : IRepositoryBase<SysStaffEntity>
    {
        IList<SysStaffEntity> GetValidList(string keyword = null);
    }
}
