/*
 * Adds the tenant check that AppBase's constructor calls in multi-tenant mode. Without a current
 * user, or with an empty orgId, construction fails with FailedException.
 */
using Newtouch.Core.Common.Exceptions;

namespace FrameworkBase.Application
{
    public partial class AppBase
    {
        /// <summary>
        /// 租户标记检查：请求必须来自带机构（租户）标记的登录用户，防止租户越权访问他人数据
        /// </summary>
        private static void checkTenantFlag(AppBase app)
        {
            if (string.IsNullOrEmpty(app.UserIdentity?.orgId))
            {
                throw new FailedException("未识别当前租户，禁止访问");
            }
        }
    }
}
