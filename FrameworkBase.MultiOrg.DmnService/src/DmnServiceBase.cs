/*
 * Reads the read/write-separation switch from app config once per process and shares it with every
 * domain service deriving from this base.
 */
using Newtouch.Common.Operator;
using Newtouch.Core.Common;
using Newtouch.Infrastructure;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 领域服务基类
    /// </summary>
    public abstract class DmnServiceBase : EFDBBase
    {
        /// <summary>
        /// 是否使用读写分离 (因为读写分离，所以可能存在脏数据情况，通常业务上可以忽略，特殊高隔离需求可以关闭本配置)
        /// </summary>
        internal static bool? ReadWriteSeparation = ConfigurationHelper.GetAppConfigBoolValue("UseReadWriteSeparation", true, null);

        static DmnServiceBase()
        {
            // The field initializer has already run here, so the second key is read only when the
            // first lookup returned null.
            if (!ReadWriteSeparation.HasValue)
            {
                ReadWriteSeparation = ConfigurationHelper.GetAppConfigBoolValue("ReadWriteSeparation", true, null);
            }
        }
    }
}
