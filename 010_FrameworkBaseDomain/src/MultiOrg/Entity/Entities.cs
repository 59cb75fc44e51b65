using Newtouch.Infrastructure.EF;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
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
        public int? Sort { get; set; }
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
    }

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
        [Key]
        public string ModuleId { get; set; }
        public string OrganizeId { get; set; }
        public string EnCode { get; set; }
        public string zt { get; set; }
    }

    [Table("SysRoleAuthorize")]
    public class SysRoleAuthorizeEntity : IEntity<SysRoleAuthorizeEntity>
    {
        public string RoleId { get; set; }
        public string ItemId { get; set; }
        public string zt { get; set; }
    }

    // Named by the domain services' signatures only; members and mapping come with their jobs.
    public class SysOrganizeVEntity { }
    public class SysUserVEntity { }
    public class SysStaffDutyComplexVEntity { }
    public class SysMedicineUsageVEntity { }
    public class SysMedicineFormulationUsageVEntity { }
    public class SysMedicalOrderFrequencyVEntity { }
    public class SysMedicineComplexVEntity { }
    public class SysNationVEntity { }
    public class SysChargeCategoryVEntity { }
    public class SysChargeItemVEntity { }
    public class SysItemsDetailVEntity { }
    public class SysItemsVEntity { }
    public class SysConfigEntity { }
    public class TTCataloguesComparisonMainEntity { }
    public class TTCataloguesComparisonDetailEntity { }
}
