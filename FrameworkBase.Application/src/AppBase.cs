/*
 * Base class for application services. Construction calls checkTenantFlag on the new instance only
 * when multi-tenant mode is on and the request host equals the configured host URL, ignoring case.
 * HttpContext.Current is touched only when multi-tenant mode is on. UserIdentity fetches the
 * current operator on first read and caches it per instance.
 */
using FrameworkBase.Domain.Entity;
using Newtouch.Core.Common;
using Newtouch.Infrastructure;
using System;
using System.Web;
using Newtouch.Common.Operator;
using FrameworkBase.Domain.IRepository;
using Newtouch.Common;

namespace FrameworkBase.Application
{
    /// <summary>
    /// 描 述：Application服务基类
    /// </summary>
    public partial class AppBase
    {
        private OperatorModel _userIdentity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AppBase()
        {
            //如果系统为多租户模式，且请求为当前租户时，强制检查租户标记字段，防止越权访问
            if (GlobalContext.SystemConfig.MultipleTenant && HttpContext.Current.Request.Url.Host.ToLower() == GlobalContext.SystemConfig.HostUrl.ToLower())
            {
                checkTenantFlag(this);
            }
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        protected internal OperatorModel UserIdentity
        {
            get
            {
                if (_userIdentity == null)
                {
                    // A null result is not cached, so the lookup runs again on the next read.
                    _userIdentity = OperatorProvider.GetCurrent(false);
                }
                return _userIdentity;
            }
        }
    }
}
