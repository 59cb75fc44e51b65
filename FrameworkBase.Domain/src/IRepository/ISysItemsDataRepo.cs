/*
 * Declares listing the item data of one itemId filtered by keyword, and saving an entity under a
 * key value.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysItemsDataRepo : IRepositoryBase<SysItemsDataEntity>
    {
        IList<SysItemsDataEntity> GetList(string itemId, string keyword);
        void SubmitForm(SysItemsDataEntity entity, string keyValue);
    }
}
