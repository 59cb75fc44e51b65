/*
 * Declares a paged role query by keyword and a list of valid roles whose keyword is optional.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysRoleRepo : IRepositoryBase<SysRoleEntity>
    {
        IList<SysRoleEntity> GetPaginationList(Pagination pagination, string keyword);
        IList<SysRoleEntity> GetValidList(string keyword = null);
    }
}
