using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices.SystemManage;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.DmnService;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FrameworkBase.MultiOrg.DmnService.SystemManage
{
    /// <summary>
    /// Settings are listed by keyword and organisation or fetched by id. NoInlining keeps each call
    /// as a separate stack frame.
    /// </summary>
    public class SysConfigDmnService :DmnServiceBase, ISysConfigDmnService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysConfigEntity> GetAllConfigs(string keyword, string orgId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysConfigEntity> GetConfigForm(string configId)
        {
            return null;
        }
    }
}
