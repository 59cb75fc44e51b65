/*
 * Declares the multi-organization repository contracts, each extending IRepositoryBase<T> for one
 * entity or view type. Departments, diagnoses, staff and TCM syndromes get lookups scoped by an
 * organization id, and roles get paging. Modules and role grants add no members.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.Domain.IRepository
{
    public interface ISysDepartmentRepo : IRepositoryBase<SysDepartmentVEntity>
    {
        IList<SysDepartmentVEntity> GetList(string orgId, string zt = null, string keyword = null);
        string GetNameByCode(string code, string orgId);
        /// <summary>
        /// GetNameByCode returns only the name string and GetEntityByCode the whole row, both with
        /// code before orgId.
        /// </summary>
        SysDepartmentVEntity GetEntityByCode(string code, string orgId);
        string GetCodeByNameFirstOrDefault(string name, string orgId);
    }

    public interface ISysDiagnosisRepo : IRepositoryBase<SysDiagnosisVEntity>
    {
        IList<SysDiagnosisVEntity> GetList(string orgId, string keyword, string zdlx = null, string ybnhlx = null);
        /// <summary>
        /// orgId comes first here, the reverse of ISysDepartmentRepo's code-then-orgId order, and
        /// since both are strings a swap still compiles.
        /// </summary>
        SysDiagnosisVEntity GetEntityByCode(string orgId, string code);
        SysDiagnosisVEntity SelectData(string orgId, string code);
        SysDiagnosisVEntity SelectDataByICD10(string orgId, string icd10);
    }

    public interface ISysRoleRepo : IRepositoryBase<SysRoleEntity>
    {
        /// <summary>
        /// orgId comes before pagination, and keyword is optional.
        /// </summary>
        List<SysRoleEntity> GetPagintionList(string orgId, Pagination pagination, string keyword = null);
    }

    public interface ISysStaffRepo : IRepositoryBase<SysStaffVEntity>
    {
        IList<SysStaffVEntity> GetValidStaffListByOrganizeId(string orgId);
        /// <summary>
        /// gh comes before orgId, the same order as ISysDepartmentRepo's code lookups.
        /// </summary>
        SysStaffVEntity GetValidStaffByGh(string gh, string orgId);
        string GetNameByGh(string gh, string orgId);
    }

    public interface ISysTCMSyndromeRepo : IRepositoryBase<SysTCMSyndromeVEntity>
    {
        IList<SysTCMSyndromeVEntity> GetList(string orgId, string keyword);
        SysTCMSyndromeVEntity GetEntityByCode(string orgId, string code);
    }

    public interface ISysModuleRepo : IRepositoryBase<SysModuleEntity>
    {
    }

    public interface ISysRoleAuthorizeRepo : IRepositoryBase<SysRoleAuthorizeEntity>
    {
    }
}
