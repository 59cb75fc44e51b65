/*
 * Fetches the duty rows linked to one staff member with a parameterized SQL query on
 * Sys_StaffDuty.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.Repository
{
    public sealed class SysStaffDutyRepo : RepositoryBase<SysStaffDutyEntity>, ISysStaffDutyRepo
    {
        public SysStaffDutyRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public IList<SysStaffDutyEntity> GetListByStaffId(string staffId)
        {
            // A null or empty staffId returns null rather than an empty list, so callers must
            // check for null.
            if (string.IsNullOrEmpty(staffId))
            {
                return null;
            }
            // The id is bound as a parameter and is not spliced into the SQL text.
            string sql = "select * from Sys_StaffDuty where StaffId=@StaffId";
            return base.FindList<SysStaffDutyEntity>(sql, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@StaffId", staffId) });
        }
    }
}
