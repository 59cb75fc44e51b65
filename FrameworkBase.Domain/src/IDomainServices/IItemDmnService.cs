/*
 * Declares a single domain lookup that returns the item data entities for one item code.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface IItemDmnService
    {
        IList<SysItemsDataEntity> GetValidListByItemCode(string code);
    }
}
