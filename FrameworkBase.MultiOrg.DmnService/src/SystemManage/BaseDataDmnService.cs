/*
 * Serves base-data lookups (charge items, medicines, wards, usages, frequencies, departments,
 * ethnic groups and charge categories) as parameterized queries over views, through the inherited
 * FindList and FirstOrDefault helpers. Most queries are scoped by an organization ID and keep only
 * rows with zt='1'. The usage and ethnic-group lists are not filtered by organization. Each method
 * is independent and holds no state.
 */
using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using Newtouch.Core.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using FrameworkBase.MultiOrg.Domain.ValueObjects;

namespace FrameworkBase.MultiOrg.DmnService.SystemManage
{
    /// <summary>
    /// 基础数据领域服务
    /// </summary>
    public class BaseDataDmnService : DmnServiceBase,IBaseDataDmnService
    {
        /// <summary>
        /// 收费项目或药品列表
        /// </summary>
        /// <returns></returns>
        public IList<SfxmYpSelectResultVO> SelectSfxmYp(SelectSfxmYpFilterDTO reqDto)
        {
            // Charge items and medicines are merged into one result. Type is the literal 'sfxm' or
            // 'yp', so callers can tell which table a row came from. The column aliases come from
            // the first SELECT. UNION ALL keeps duplicate rows. Both branches search the name or
            // the py column.
            var sql = @"select 'sfxm' Type, sfxmCode Code, sfxmmc Name, py, dw, dj from SysChargeItemV where OrganizeId=@orgId and zt='1' and (sfxmmc like @keyword or py like @keyword)
union all select 'yp', ypCode, ypmc, py, dw, dj from SysMedicineComplexV where OrganizeId=@orgId and zt='1' and (ypmc like @keyword or py like @keyword)";
            // The keyword is wrapped in % for a substring match. A null Keyword becomes "%%"
            // through C# string concatenation, which matches every row whose name or py is
            // non-null.
            return FindList<SfxmYpSelectResultVO>(sql, new SqlParameter("@orgId", reqDto.OrgId), new SqlParameter("@keyword", "%" + reqDto.Keyword + "%"));
        }

        /// <summary>
        /// 通过所属科室代码、员工工号获取病区列表
        /// </summary>
        /// <returns></returns>
        public IList<SysWardVO> GetWardListByStaffGh(string gh, string orgId)
        {
            // Wards are linked to the staff member's department through both OrganizeId and
            // DepartmentCode = ksCode. DISTINCT collapses repeated bqCode/bqmc pairs when several
            // staff rows match.
            var sql = @"select distinct w.bqCode, w.bqmc from SysWardV w join V_Sys_StaffInfo s on s.OrganizeId=w.OrganizeId and s.DepartmentCode=w.ksCode
where s.OrganizeId=@orgId and s.gh=@gh and w.zt='1'";
            return FindList<SysWardVO>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@gh", gh));
        }

        /// <summary>
        /// 医嘱用法列表
        /// </summary>
        /// <returns></returns>
        public IList<SysMedicineUsageVEntity> GetMediUsageList()
        {
            // Returns active usages from all organizations.
            return FindList<SysMedicineUsageVEntity>("select * from SysMedicineUsageV where zt='1'");
        }

        /// <summary>
        /// 药品剂型下医嘱用法列表
        /// </summary>
        /// <returns></returns>
        public IList<SysMedicineFormulationUsageVEntity> GetMediFormlUsageList()
        {
            // Returns active formulation-usage pairs from all organizations.
            return FindList<SysMedicineFormulationUsageVEntity>("select * from SysMedicineFormulationUsageV where zt='1'");
        }

        /// <summary>
        /// 医嘱频次列表
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public IList<SysMedicalOrderFrequencyVEntity> GetOrderFrequencyList(string orgId)
        {
            return FindList<SysMedicalOrderFrequencyVEntity>("select * from SysMedicalOrderFrequencyV where OrganizeId=@orgId and zt='1'", new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// 根据收费项目code获取执行科室
        /// </summary>
        /// <returns></returns>
        public IList<SysDepartmentVEntity> GetSfxmZxksList(string orgId, string sfxmCode)
        {
            // The execution-department codes in SysChargeItemZxks are matched to departments by
            // BMDM within the same organization. There is no zt condition on either table.
            var sql = "select d.* from SysDepartmentV d join SysChargeItemZxks z on z.OrganizeId=d.orgId and z.zxks=d.BMDM where z.OrganizeId=@orgId and z.sfxmCode=@sfxmCode";
            return FindList<SysDepartmentVEntity>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@sfxmCode", sfxmCode));
        }

        /// <summary>
        /// 获取药品的详细信息
        /// </summary>
        public SysMedicineComplexVEntity GetYpDetails(string orgId, string ypCode)
        {
            // There is no zt condition, so an inactive medicine with a matching code is still
            // returned.
            return FirstOrDefault<SysMedicineComplexVEntity>("select * from SysMedicineComplexV where OrganizeId=@orgId and ypCode=@ypCode", new SqlParameter("@orgId", orgId), new SqlParameter("@ypCode", ypCode));
        }

        /// <summary>
        /// 民族信息
        /// </summary>
        /// <returns></returns>
        public IList<SysNationVEntity> GetmzList()
        {
            // Returns active ethnic-group rows with no organization scope.
            return FindList<SysNationVEntity>("select * from SysNationV where zt='1'");
        }

        /// <summary>
        /// 查询收费大类列表
        /// </summary>
        public IList<SysChargeCategoryVEntity> SelectSfdl(string organizeId)
        {
            return FindList<SysChargeCategoryVEntity>("select * from SysChargeCategoryV where OrganizeId=@orgId and zt='1'", new SqlParameter("@orgId", organizeId));
        }

        /// <summary>
        /// 查询收费某大类下的项目
        /// </summary>
        public IList<SysChargeItemVEntity> SelectSfxm(string sfdlCode, string organizeId)
        {
            // The items must match both the organization and the category code.
            return FindList<SysChargeItemVEntity>("select * from SysChargeItemV where OrganizeId=@orgId and sfdlCode=@sfdlCode and zt='1'", new SqlParameter("@orgId", organizeId), new SqlParameter("@sfdlCode", sfdlCode));
        }
    }
}
