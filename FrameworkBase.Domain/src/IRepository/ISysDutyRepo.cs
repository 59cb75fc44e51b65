/*
 * Declares duty queries on the generic repository: full and valid lists, both with an optional
 * keyword, and saving an entity under a key value.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysDutyRepo : IRepositoryBase<SysDutyEntity>
    {
        IList<SysDutyEntity> GetList(string keyword = null);
        IList<SysDutyEntity> GetValidList(string keyword = null);
        void SubmitForm(SysDutyEntity entity, string keyValue);
    }
}
