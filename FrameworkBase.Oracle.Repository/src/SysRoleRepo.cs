/*
 * Queries the SysRole table with raw Oracle SQL and an optional keyword. GetPaginationList covers
 * all rows and returns one page through QueryWithPage, while GetValidList returns only enabled,
 * non-deleted rows without paging.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysRoleRepo : RepositoryBase<SysRoleEntity>, ISysRoleRepo
    {
        public SysRoleRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        { }

        public IList<SysRoleEntity> GetPaginationList(Pagination pagination, string keyword)
        {
            StringBuilder strSql = new StringBuilder();
            // The always-true condition lets the optional keyword clause begin with AND whether or
            // not it is added.
            strSql.Append("SELECT * FROM SysRole WHERE 1 = 1 ");
            List<OracleParameter> parameter = new List<OracleParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                // Both LIKE tests share the single bound :keyword parameter, so the keyword is
                // never spliced into the SQL text.
                strSql.Append(" AND (F_EnCode LIKE :keyword OR F_FullName LIKE :keyword) ");
                // Wrapping in % makes a substring match, e.g. "adm" becomes "%adm%" and matches
                // any code or full name containing it.
                parameter.Add(new OracleParameter("keyword", "%" + keyword + "%"));
            }
            return this.QueryWithPage<SysRoleEntity>(strSql.ToString(), pagination, parameter.ToArray());
        }

        public IList<SysRoleEntity> GetValidList(string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM SysRole WHERE F_DeleteMark = 0 AND F_EnabledMark = 1 ");
            List<OracleParameter> parameter = new List<OracleParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                strSql.Append(" AND (F_EnCode LIKE :keyword OR F_FullName LIKE :keyword) ");
                parameter.Add(new OracleParameter("keyword", "%" + keyword + "%"));
            }
            // This query has no ORDER BY, so row order is whatever the database returns.
            return base.FindList<SysRoleEntity>(strSql.ToString(), parameter.ToArray());
        }
    }
}
