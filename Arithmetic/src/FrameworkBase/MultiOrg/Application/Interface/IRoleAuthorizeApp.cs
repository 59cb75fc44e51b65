/*
 * Declares the two multi-organisation permission checks: one across all modules, and one limited
 * to a single module.
 */
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.Application.Interface
{
    /// <summary>
    /// 角色功能权限验证（多机构）
    /// </summary>
    public interface IRoleAuthorizeApp
    {
        bool ActionValidate(IList<string> roleIdList, string action);

        bool ActionValidate(IList<string> roleIdList, string moduleId, string action);
    }
}
