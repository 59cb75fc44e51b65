/*
 * Runs Oracle paged queries through Entity Framework for derived database services. QueryWithPage
 * checks and rebuilds the caller's sort list, fills a paging SQL template to fetch one page, then
 * runs a count query and stores the total in the pagination object. A static setting, read once
 * per process, decides whether each instance turns on lower-case SQL handling when it is
 * constructed. On failure it logs a truncated SQL and the parameter values, then rethrows.
 */
using System.Data.Common;
using System.Collections.Generic;
using System;
using Newtouch.Infrastructure;
using System.Diagnostics;
using Newtouch.Core.Common;
using Newtouch.Tools;
using Oracle.ManagedDataAccess.Client;
using System.Linq;
using System.Text;
using Newtouch.Core.Common.Interface;
namespace FrameworkBase.Oracle.DmnService

{
    public abstract class DmnServiceBase : EFDBBase
    {
        # region 属性 
        /// <summary>
        /// Set once by the static constructor; a null or true value turns lower-case handling on
        /// for every instance.
        /// </summary>
        private static bool? _OracleSqlToLower;
        # endregion 
        # region 构造函数
        static DmnServiceBase()
        {
            _OracleSqlToLower = ConfigurationHelper.GetAppConfigBoolValue("<sql-to-lower-key>", true, null);
            // The fallback key is read only when the first key yields null.
            if (!_OracleSqlToLower.HasValue)
            {
                _OracleSqlToLower = ConfigurationHelper.GetAppConfigBoolValue("<sql-to-lower-fallback-key>", true, null);
            }
        }

        public DmnServiceBase(IDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
            if (_OracleSqlToLower ?? true)
            {
                Database.EntityFrameworkExtensions.ToLower(this);
            }
        }

        public override IList<T> QueryWithPage<T>(string sql, Pagination pagination, DbParameter[] parameters = null, bool countHighPerformance = true, string countSql = null)
        {
            // A null array is replaced by an empty one, so the count step below can always call
            // Count() and the log can format the parameters.
            if (parameters == null)
                return this.QueryWithPage<T>(sql, pagination, new DbParameter[] { }, countHighPerformance, countSql);
            var logger = DependencyDefaultInstanceResolver.GetInstance<ILogger>();
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                if (string.IsNullOrWhiteSpace(pagination.sort))
                {
                    throw new Exception("Asn_Pagination 里面字段sort不允许为空");
                }
                string sort = pagination.sort;
                // When sidx names a create_date column and sort has no desc or asc, sidx is
                // appended after a space, so it becomes the second token of the last sort entry.
                if (!string.IsNullOrWhiteSpace(pagination.sidx) && pagination.sidx.ToLower().Contains("create_date") && !sort.Contains("desc") && !sort.Contains("asc"))
                {
                    sort = sort + " " + pagination.sidx;
                }
                // Row bounds are 1-based and inclusive: page 3 with 20 rows gives start 41 and end
                // 60, passed to the template as arguments 3 and 2.
                int start = (pagination.page - 1) * pagination.rows + 1;
                int end = pagination.page * pagination.rows;
                string pagedSql = string.Format(SQLPagingBegin, sql, FormatSort(sort), end, start);

                IList<T> records = this.Database.SqlQuery<T>(pagedSql, parameters).ToList();
                string cSql = null;
                if (!string.IsNullOrWhiteSpace(countSql))
                {
                    cSql = countSql;
                }
                if (string.IsNullOrWhiteSpace(cSql))
                {
                    cSql = string.Format(SQLPaging, sql);
                }

                // Each parameter is cloned so the count query gets its own objects instead of
                // reusing those already bound to the page query.
                if (parameters.Count() > 0)
                {
                    DbParameter[] dbParameters = new DbParameter[parameters.Count()];
                    for (int i = 0; i < parameters.Count(); i++)
                    {
                        dbParameters[i] = (DbParameter)((ICloneable)parameters[i]).Clone();
                    }
                    // FirstOrDefault leaves records at 0 when the count query returns no row.
                    pagination.records = this.Database.SqlQuery<int>(cSql, dbParameters).FirstOrDefault();
                }
                else
                {
                    pagination.records = this.Database.SqlQuery<int>(cSql, new object[] { }).FirstOrDefault();
                }

                return records;
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.Error("QueryByPage({0},{1})", sql.Length > 60 ? sql.Substring(0, 60) : sql, GetParamString(parameters));
                }
                throw ex;
            }
        }

        /// <summary>
        /// Formats parameters as @{"name":"value",...} for logging and writes null for a null
        /// value; returns null for a null or empty array.
        /// </summary>
        private string GetParamString(DbParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("@{");
            foreach (DbParameter item in parameters)
            {
                sb.Append("\"");
                sb.Append(item.ParameterName);
                sb.Append("\":\"");
                sb.Append(item.Value == null ? "null" : item.Value.ToString());
                sb.Append("\"");
                sb.Append(",");
            }

            // Drops the comma left after the last entry.
            sb.Remove(sb.Length - 1, 1);
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Splits the sort on commas and each entry on spaces, checks the first
        /// two tokens, and rebuilds "column direction" entries, so "name desc,id" becomes "name
        /// desc,id " with a trailing space.
        /// </summary>
        private string FormatSort(string sort)
        {
            if (string.IsNullOrWhiteSpace(sort))
            {
                return "";
            }

            string result = string.Empty;
            foreach (var item in sort.Split(','))
            {
                var tokens = item.Split(' ');
                string column = tokens[0];
                string direction = tokens.Length > 1 ? tokens[1] : "";
                // Tokens after the second are dropped. A token containing anything other than
                // letters, digits, _, $, # or . throws, while an empty token, as from a double
                // space, passes.
                if (!IsSortToken(column) || !IsSortToken(direction))
                {
                    throw new ArgumentException("Asn_Pagination 里面字段sort格式不正确");
                }
                result += string.Format("{0} {1},", column, direction);
            }

            if (result.Length > 0)
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }

        private static bool IsSortToken(string token)
        {
            foreach (char c in token)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '$' && c != '#' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
