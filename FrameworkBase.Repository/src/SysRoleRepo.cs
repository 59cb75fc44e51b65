/*
 * Reads roles from Sys_Role that are not marked deleted, optionally narrowed by a keyword matched
 * against FullName, either as one page or as a whole list. Both methods build the same SQL text
 * and parameter list. They differ only in handing them to the paged query or the plain list query
 * of the repository base. The constructor only passes the database factory on to that base.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameworkBase.Repository
{
    public sealed class SysRoleRepo : RepositoryBase<SysRoleEntity>, ISysRoleRepo
    {
        public SysRoleRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// A null or empty keyword adds no condition, so the page is taken over every role not
        /// marked deleted.
        /// </summary>
        public IList<SysRoleEntity> GetPaginationList(Pagination pagination, string keyword)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("SELECT * FROM Sys_Role WHERE DeleteMark = 0 ");
            // The list is created even when there is no keyword, so the call below always passes
            // an array, which is empty when no filter was added.
            List<System.Data.SqlClient.SqlParameter> list = new List<System.Data.SqlClient.SqlParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                // CAST to VARCHAR without a length truncates to 30 characters in SQL Server, so
                // only that prefix of FullName is searched.
                stringBuilder.Append(" AND ( CAST(Sys_Role.FullName AS VARCHAR) LIKE @FullName ) ");
                // A whitespace-only keyword passes the check and trims to nothing, giving "%%",
                // which matches every non-null name.
                list.Add(new System.Data.SqlClient.SqlParameter("@FullName", "%" + keyword.Trim() + "%"));
            }
            // Same filter as GetValidList, but paged by pagination.
            return base.QueryWithPage<SysRoleEntity>(stringBuilder.ToString(), pagination, (list != null) ? list.ToArray() : null, true, null);
        }

        public IList<SysRoleEntity> GetValidList(string keyword = null)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("SELECT * FROM Sys_Role WHERE DeleteMark = 0 ");
            List<System.Data.SqlClient.SqlParameter> list = new List<System.Data.SqlClient.SqlParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                stringBuilder.Append(" AND ( CAST(Sys_Role.FullName AS VARCHAR) LIKE @FullName )");
                // Example: the keyword " admin " is trimmed and wrapped as "%admin%", so any
                // searched name containing admin matches.
                list.Add(new System.Data.SqlClient.SqlParameter("@FullName", "%" + keyword.Trim() + "%"));
            }
            return base.FindList<SysRoleEntity>(stringBuilder.ToString(), (list != null) ? list.ToArray() : null);
        }
    }
}
