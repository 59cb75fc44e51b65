/*
 * Declares the role permission checks that RoleAuthorizeApp implements: by action alone, or by
 * action within one module.
 */
using System.Collections.Generic;

namespace FrameworkBase.Application.Interface
{
    /// <summary>
    /// 角色功能权限验证
    /// </summary>
    public interface IRoleAuthorizeApp
    {
        bool ActionValidate(IList<string> roleIdList, string action);

        bool ActionValidate(IList<string> roleIdList, string moduleId, string action);
    }
}
