/*
 * Reads staff records by running an SQL text stored in the project's resources through the base
 * repository's FindList, which maps each row to SysStaffEntity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using FrameworkBase.Domain;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Infrastructure.EF;
using Newtouch.Core.Common.Extension;

namespace FrameworkBase.Repository
{
    public sealed class SysStaffRepo : RepositoryBase<FrameworkBase.Domain.Entity.SysStaffEntity>, ISysStaffRepo
    {
        public SysStaffRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public IList<SysStaffEntity> GetValidList(string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(Resource.GetValidSysStaffEntitySql);

            List<SqlParameter> lstPms = null;

            // The SQL text is used exactly as stored in Resource.GetValidSysStaffEntitySql, and no
            // parameter list is built, so FindList receives null for its parameters.
            return FindList<SysStaffEntity>(strSql.ToString(), lstPms == null ? null : lstPms.ToArray());
        }
    }
}
