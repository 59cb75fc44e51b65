/*
 * Declares a paged log query whose filter arrives as one queryJson string instead of typed
 * parameters.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysLogRepo : IRepositoryBase<SysLogEntity>
    {
        List<SysLogEntity> GetPaginationList(Pagination pagination, string queryJson);
    }
}
