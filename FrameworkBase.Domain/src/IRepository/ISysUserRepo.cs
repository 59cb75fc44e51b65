/*
 * Exposes user entities through the generic repository alone and adds no members.
 */
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysUserRepo : IRepositoryBase<SysUserEntity>
    {
    }
}
