/*
 * Declares department queries on the generic repository: lists of all or only valid departments,
 * each with an optional keyword. It also declares saving by key and looking up a name by code.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysDepartmentRepo : IRepositoryBase<SysDepartmentEntity>
    {
        IList<SysDepartmentEntity> GetList(string keyword = null);
        IList<SysDepartmentEntity> GetValidList(string keyword = null);
        void SubmitForm(SysDepartmentEntity entity, string keyValue);
        string GetNameByCode(string code);
    }
}
