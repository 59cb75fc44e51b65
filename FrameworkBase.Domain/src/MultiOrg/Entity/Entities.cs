/*
 * Maps the multi-organization tables and views to plain classes through Table attributes.
 * SysRoleEntity, SysModuleEntity and SysRoleAuthorizeEntity implement IEntity<T>. The four view
 * classes, SysDepartmentVEntity, SysDiagnosisVEntity, SysStaffVEntity and SysTCMSyndromeVEntity,
 * do not. Every class here except SysRoleAuthorizeEntity carries an organization id.
 */
using Newtouch.Infrastructure.EF;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    /// <summary>
    /// This is returned by ISysDepartmentRepo, and every lookup there takes an organization id
    /// along with a code, a name or a keyword.
    /// </summary>
    [Table("SysDepartmentV")]
    public class SysDepartmentVEntity
    {
        public string BMDM { get; set; }
        public string BMMC { get; set; }
        public string ZT { get; set; }
        public DateTime? ZXSJ { get; set; }
        public string SortCode { get; set; }
        public string orgId { get; set; }
        public string QDDM { get; set; }
        public string QDMC { get; set; }
        public string OrgName { get; set; }
    }

    /// <summary>
    /// This is read through ISysDiagnosisRepo, which finds a single row by code or by the ICD10
    /// field, always with an organization id first.
    /// </summary>
    [Table("SysDiagnosisV")]
    public class SysDiagnosisVEntity
    {
        public string zddm { get; set; }
        public string zdmc { get; set; }
        public string pym { get; set; }
        public string ICD10 { get; set; }
        public string synxzd { get; set; }
        public string ybnhlx { get; set; }
        public string orgId { get; set; }
    }

    [Table("SysRole")]
    public class SysRoleEntity : IEntity<SysRoleEntity>
    {
        public string Id { get; set; }
        public string OrganizeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Sort is nullable, so a row without a value reads as null, not 0.
        /// </summary>
        public int? Sort { get; set; }
        public string CreatorId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string ModifyUserId { get; set; }
    }

    /// <summary>
    /// The view T_SYS_USER reads these rows as users: gh as EnCode, Name as FullName.
    /// </summary>
    [Table("V_Sys_StaffInfo")]
    public class SysStaffVEntity
    {
        public string OrganizeId { get; set; }
        public string gh { get; set; }
        public string Name { get; set; }
        public string StaffId { get; set; }
        public string Email { get; set; }
        public string DepartmentCode { get; set; }
    }

    /// <summary>
    /// This is read through ISysTCMSyndromeRepo, which lists rows by organization and keyword and
    /// finds one row by code.
    /// </summary>
    [Table("V_SYSTCMSYNDROME")]
    public class SysTCMSyndromeVEntity
    {
        public string OrganizeId { get; set; }
        public string EnCode { get; set; }
        public string FullName { get; set; }
    }

    [Table("SysModule")]
    public class SysModuleEntity : IEntity<SysModuleEntity>
    {
        /// <summary>
        /// Key is required here because ModuleId matches neither Id nor SysModuleEntityId, the two
        /// names Entity Framework's key convention looks for.
        /// </summary>
        [Key]
        public string ModuleId { get; set; }
        public string OrganizeId { get; set; }
        public string EnCode { get; set; }
        public string zt { get; set; }
        public string ParentId { get; set; }
        public string FullName { get; set; }
        public int? SortCode { get; set; }
    }

    /// <summary>
    /// Links one RoleId to one ItemId and is stored through ISysRoleAuthorizeRepo, which adds
    /// nothing to the generic repository.
    /// </summary>
    [Table("SysRoleAuthorize")]
    public class SysRoleAuthorizeEntity : IEntity<SysRoleAuthorizeEntity>
    {
        public string Id { get; set; }
        public string RoleId { get; set; }
        public string ItemId { get; set; }
        public string zt { get; set; }
    }
}
