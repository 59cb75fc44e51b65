/*
 * Declares item-type lists with an optional keyword, returned as List rather than IList, and
 * saving an entity under a key value.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysItemsTypeRepo : IRepositoryBase<SysItemsTypeEntity>
    {
        List<SysItemsTypeEntity> GetList(string keyword = null);
        List<SysItemsTypeEntity> GetValidList(string keyword = null);
        void SubmitForm(SysItemsTypeEntity entity, string keyValue);
    }
}
