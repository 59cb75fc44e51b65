/*
 * Looks up staff and user data for one organization with parameterized SQL run through the
 * inherited FindList and FirstOrDefault. Two methods read the V_Sys_StaffInfo view: one returns
 * every row for the organization, the other the first row that also matches a gh value. A third
 * reads FullName from T_SYS_USER, matching gh against EnCode. Every query takes the organization
 * as a parameter, so results never cross organizations.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 职工表数据访问处理类
    /// </summary>
    public sealed class SysStaffRepo : RepositoryBase<SysStaffVEntity>, ISysStaffRepo
    {
        public SysStaffRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        { }

        /// <summary>
        /// 通过机构ID获取机构关联的实际有效的员工
        /// </summary>
        /// <param name="orgId">机构ID</param>
        /// <returns></returns>
        public IList<SysStaffVEntity> GetValidStaffListByOrganizeId(string orgId)
        {
            // The organization id is bound as @organizeId rather than concatenated into the SQL
            // text.
            var spStr = "Select * from dbo.V_Sys_StaffInfo where OrganizeId = @organizeId";

            DbParameter spOrgId = new SqlParameter("@organizeId", orgId);
            var result = base.FindList<SysStaffVEntity>(spStr, spOrgId);
            return result;
        }

        /// <summary>
        /// Returns the first view row whose OrganizeId and gh both match, or the default value when
        /// none does.
        /// </summary>
        public SysStaffVEntity GetValidStaffByGh(string gh, string orgId)
        { 
            var spStr = "Select * from dbo.V_Sys_StaffInfo where OrganizeId = @organizeId and gh = @gh";

            DbParameter spOrgId = new SqlParameter("@organizeId", orgId);
            DbParameter spGh = new SqlParameter("@gh", gh);
            var result = base.FirstOrDefault<SysStaffVEntity>(spStr, spOrgId, spGh);
            return result;
        }

        /// <summary>
        /// In T_SYS_USER, the gh argument is compared with the EnCode column, not a gh column.
        /// </summary>
        public string GetNameByGh(string gh, string orgId)
        {
            var spStr = "select FullName from T_SYS_USER where OrganizeId = @organizeId and EnCode = @gh";

            DbParameter spOrgId = new SqlParameter("@organizeId", orgId);
            DbParameter spGh = new SqlParameter("@gh", gh);
            // Only the FullName column is selected, so the first match comes back as a plain
            // string, or the default when no user matches.
            var result = base.FirstOrDefault<string>(spStr, spOrgId, spGh);
            return result;
        }
    }
}
