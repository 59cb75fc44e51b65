/*
 * Declares module lists that take no filter, one full and one valid, and saving an entity under a
 * key value.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysModuleRepo : IRepositoryBase<SysModuleEntity>
    {
        List<SysModuleEntity> GetList();
        List<SysModuleEntity> GetValidList();
        void SubmitForm(SysModuleEntity entity, string keyValue);
    }
}
