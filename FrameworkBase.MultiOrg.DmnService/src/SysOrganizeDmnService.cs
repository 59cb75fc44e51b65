/*
 * Looks up organizations in the SysOrganizeV view by running parameterized SQL through the
 * inherited FindList and FirstOrDefault helpers. Two recursive common table expressions walk the
 * ParentId tree downward from a starting organization and keep only rows with zt='1'. The
 * yes-or-no category checks all go through one private query that reads the Category column, so
 * each check costs at least one database round trip.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 机构服务
    /// </summary>
    public sealed class SysOrganizeDmnService : DmnServiceBase, ISysOrganizeDmnService
    {
        /// <summary>
        /// 根据父级机构ID查询下级的所有机构
        /// </summary>
        /// <param name="parentOrgId">父级机构ID</param>
        /// <param name="containsSelf">是否包含自己</param>
        /// <returns></returns>
        public List<SysOrganizeVEntity> GetValidListByParentOrg(string parentOrgId, bool? containsSelf = true)
        {
            // The anchor row is taken only if the parent itself has zt='1'. If it does not, the
            // result is empty. An inactive child also cuts off its whole subtree, because the
            // recursion only joins rows already in org. Only an explicit false adds the exclusion
            // filter, so a null containsSelf still includes the parent.
            var sql = @"with org as (select * from SysOrganizeV where Id=@parentOrgId and zt='1'
union all select o.* from SysOrganizeV o join org on o.ParentId=org.Id where o.zt='1')
select * from org" + (containsSelf == false ? " where Id<>@parentOrgId" : "");
            return FindList<SysOrganizeVEntity>(sql, new SqlParameter("@parentOrgId", parentOrgId));
        }

        /// <summary>
        /// 获取机构名称通过机构ID
        /// </summary>
        public string GetNameByOrgId(string orgId)
        {
            return FirstOrDefault<string>("select Name from SysOrganizeV where Id=@orgId", new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// 获取当前账户可查看或操作的医疗机构列表
        /// </summary>
        /// <param name="userId">当前登录账户userId</param>
        public IList<SysOrganizeVEntity> GetMedicalOrganizeListByUserId(string userId)
        {
            // The walk starts at the organization of the user's SysUserV row. The Hospital/Clinic
            // filter runs after recursion, so a non-medical branch in between still passes its
            // medical descendants through.
            var sql = @"with org as (select o.* from SysOrganizeV o join SysUserV u on u.OrganizeId=o.Id where u.Id=@userId and o.zt='1'
union all select o.* from SysOrganizeV o join org on o.ParentId=org.Id where o.zt='1')
select * from org where Category in ('Hospital','Clinic')";
            return FindList<SysOrganizeVEntity>(sql, new SqlParameter("@userId", userId));
        }

        public IList<SysOrganizeVEntity> GetMedicalOrganizeList()
        {
            // Unlike the per-user query, this takes every active medical organization, with no
            // tree or user scope.
            return FindList<SysOrganizeVEntity>("select * from SysOrganizeV where zt='1' and Category in ('Hospital','Clinic')");
        }

        /// <summary>
        /// 是否医院？
        /// </summary>
        public bool IsHospital(string orgId)
        {
            // This is an exact, case-sensitive string comparison. A null category gives false.
            return GetCategoryByOrgId(orgId) == "Hospital";
        }

        /// <summary>
        /// 是否诊所？
        /// </summary>
        public bool IsClinic(string orgId)
        {
            return GetCategoryByOrgId(orgId) == "Clinic";
        }

        /// <summary>
        /// 是否“医疗机构”
        /// </summary>
        public bool IsMedicalOrganize(string orgId)
        {
            // For a non-hospital, the category is queried twice, once by IsHospital and once by
            // IsClinic.
            return IsHospital(orgId) || IsClinic(orgId);
        }

        /// <summary>
        /// 获取Code通过机构ID
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public string GetCodeByOrgId(string orgId)
        {
            return FirstOrDefault<string>("select Code from SysOrganizeV where Id=@orgId", new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// IsHospital and IsClinic share this query, so a change here affects both of them.
        /// </summary>
        private string GetCategoryByOrgId(string orgId)
        {
            return FirstOrDefault<string>("select Category from SysOrganizeV where Id=@orgId", new SqlParameter("@orgId", orgId));
        }
    }
}
