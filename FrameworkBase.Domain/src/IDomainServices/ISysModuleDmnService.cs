/*
 * Declares module domain operations: reading the menu for a list of role ids, with isRoot false by
 * default, and deleting by key.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;

namespace FrameworkBase.Domain.IDomainServices
{
    public interface ISysModuleDmnService
    {
        IList<SysModuleEntity> GetMenuList(IList<string> roleIdList, bool isRoot = false);
        void DeleteForm(string keyValue);
    }
}
