/*
 * Overrides two data operations of the shared EF repository for Oracle. Update attaches the entity
 * when asked, marks its properties modified except the key and creation columns, then saves the
 * context. QueryWithPage wraps the caller's SQL in a rownum window for one page and runs a second
 * count query over the same SQL into pagination.records. On any error it logs the shortened SQL
 * with its parameters and rethrows. The private helpers render parameters as text for that log and
 * turn a table list into quoted pairs.
 */
using FrameworkBase.Domain;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Interface;
using Newtouch.Infrastructure;
using Newtouch.Infrastructure.EF;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace FrameworkBase.Oracle.Repository
{
    /// <summary>
    /// 仓储层
    /// </summary>
    public class RepositoryBase<TEntity> : Newtouch.Infrastructure.EF.RepositoryBase<TEntity> where TEntity : class,new()
    {
        public RepositoryBase(IDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }
        /// <summary>
        /// 修改实体记录
        /// </summary>
        /// <param name="entity">实体对象</param>
        /// <param name="attach">true:没有跟踪过用附加，false:恰恰相反，两个都可以修改实体记录</param>
        /// <param name="dstnFieldNameList">需要修改的字段</param>
        /// <param name="ignoreFieldNameList">忽略修改的字段</param>
        /// <returns>影响行数</returns>
        public override int Update(TEntity entity, IEnumerable<string> dstnFieldNameList = null, IEnumerable<string> ignoreFieldNameList = null, bool attach = true)
        {
            // With attach true the entity is first attached to the context; pass false for an
            // entity the context already tracks.
            if (attach)
            {
                DatabaseFactory.Get().Set<TEntity>().Attach(entity);
            }

            foreach (PropertyInfo pi in entity.GetType().GetProperties())
            {
                // Id, CreatorId and CreateTime are never marked modified, so an update cannot
                // change a row's key or its creation data.
                if (pi.Name != BaseEntityConst.F_Id && pi.Name != BaseEntityConst.F_CreatorId && pi.Name != BaseEntityConst.F_CreateTime)
                {
                    // LastModifierId and LastModifyTime bypass both field lists and are always
                    // marked modified.
                    if (pi.Name != BaseEntityConst.F_LastModifierId && pi.Name != BaseEntityConst.F_LastModifyTime)
                    {
                        // A non-empty dstnFieldNameList takes precedence: only the named
                        // properties are written and ignoreFieldNameList is not checked. Otherwise
                        // every property except the ignored names is written, so with both lists
                        // null all columns are written, nulls included.
                        if (dstnFieldNameList != null && dstnFieldNameList.Count() > 0)
                        {
                            if (!dstnFieldNameList.Contains(pi.Name))
                                continue;
                        }
                        else if (ignoreFieldNameList != null && ignoreFieldNameList.Count() > 0 && ignoreFieldNameList.Contains(pi.Name))
                        {
                            continue;
                        }
                    }

                    DatabaseFactory.Get().Entry(entity).Property(pi.Name).IsModified = true;
                }
            }

            // Returns the count that SaveChanges reports; any other pending change in the same
            // context is saved too.
            return DatabaseFactory.Get().SaveChanges();
        }

        /// <summary>
        /// 查询实体记录集合的分页方法
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="sql">SQL</param>
        /// <param name="pagination">分页条件</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="countHighPerformance">计数是否使用高性能count（随机行count）</param>
        /// <returns>分页后的实体记录集合</returns>
        public override IList<T> QueryWithPage<T>(string sql, Pagination pagination, DbParameter[] parameters = null, bool countHighPerformance = true, string countSql = null)
        {
            // A null parameter array is replaced by an empty one, so the code below can count and
            // clone the parameters without null checks.
            if (parameters == null)
            {
                return QueryWithPage<T>(sql, pagination, new DbParameter[] { }, countHighPerformance, countSql);
            }
            var logger = DependencyDefaultInstanceResolver.GetInstance<ILogger>();
            try
            {
                // Because this is thrown inside the try, a missing pagination is logged with the
                // SQL before it reaches the caller.
                if (pagination == null)
                {
                    throw new Exception("分页条件为空异常");
                }

                var realSortString = pagination.sord;
                if (pagination.sidx != null && pagination.sidx.IndexOf("aliasname", StringComparison.Ordinal) < 0 && !string.IsNullOrEmpty(realSortString) && realSortString!="")
                {
                    // Inserts "." + sidx before the first space of sord, so sord "t asc" with sidx
                    // "name" becomes "t.name asc". A sord with no space makes Insert throw, and
                    // that error is logged and rethrown below.
                    realSortString = realSortString.Insert(realSortString.IndexOf(" ", StringComparison.Ordinal), "." + pagination.sidx);
                }
                // The sort text is pasted into the SQL, so it may only be an order by list of column
                // names, each with an optional asc or desc.
                if (!string.IsNullOrEmpty(realSortString) && !Regex.IsMatch(realSortString, @"^\s*(order\s+by\s+)?[\w$#.]+(\s+(asc|desc))?(\s*,\s*[\w$#.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                {
                    throw new ArgumentException("分页条件sord格式不正确");
                }
                // Page numbers start at 1: page 2 with 20 rows gives start 21 and end 40, and the
                // rownum filter includes both ends.
                var start = (pagination.page - 1) * pagination.rows + 1;
                var end = pagination.page * pagination.rows;
                // The sort text follows the alias t given to the caller's SQL, and rows are picked
                // by the pageRowNumber column taken from rownum.
                var recordsSql = $"select * from (select t.*,rownum as pageRowNumber from({sql})t {realSortString})  where pageRowNumber<={end} and pageRowNumber>={start}";
                IList<T> records = DatabaseFactory.Get().Database.SqlQuery<T>(recordsSql, parameters).ToList();
               
                string countStr = null;
                if (!string.IsNullOrEmpty(countSql))
                {
                    countStr = countSql;
                }
                // Without countSql, the total is count(*) over the caller's whole SQL, unsorted
                // and unpaged.
                if (countStr == null)
                {
                    countStr = $"select count(*) from ({sql})";
                }
                if (parameters.Count() > 0)
                {
                    var arr = new DbParameter[parameters.Count()];
                    for (int i = 0; i < parameters.Count(); i++)
                    {
                        // Each parameter is cloned, so the count query gets its own objects rather
                        // than the ones already given to the records query; the cast requires
                        // every parameter to be an OracleParameter.
                        arr[i] = (OracleParameter)((OracleParameter)parameters[i]).Clone();
                    }
                    // The total goes into pagination.records, so callers read it from the
                    // pagination object, not from the return value.
                    pagination.records = this.DatabaseFactory.Get().Database.SqlQuery<int>(countStr, arr).FirstOrDefault();
                }
                else
                {
                    pagination.records = this.DatabaseFactory.Get().Database.SqlQuery<int>(countStr).FirstOrDefault();
                }

                return records;
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    // Only the first 60 characters of the SQL are logged, followed by the
                    // parameters as {name:value,...}.
                    logger.Error("Sql异常:" + (sql.Length > 60 ? sql.Substring(0, 60) : sql) + FormatParameters(parameters), GetType());
                }
                throw ex;
            }

        }

        /// <summary>
        /// 将参数格式化
        /// </summary>
        /// <param name="parameters">参数集合</param>
        /// <returns>格式化后的字符串</returns>
        private string FormatOracleParameters(OracleParameter[] parameters)
        {
            return FormatParameters(parameters);
        }
        private string FormatParameters(DbParameter[] parameters)
        {
            // Null or empty input returns null, which the log message's string concatenation
            // treats as empty.
            if (parameters == null || parameters.Length == 0)
                return null;
            var builder = new StringBuilder();
            builder.Append("{");
            foreach (var v in parameters)
            {
                builder.Append("");
                builder.Append(v.ParameterName);
                builder.Append(":");
                builder.Append(v.Value == null ? "null" : v.Value.ToString());
                builder.Append("");
                builder.Append(",");
            }
            // Drops the trailing comma, so parameters a=1 and b=null give {a:1,b:null}.
            builder.Remove(builder.Length - 1, 1);
            builder.Append("}");
            return builder.ToString();
        }
        /// <summary>
        /// 根据表名称转换为表对象名称
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private string ConvertToTableObjectNames(string table)
        {
            if (string.IsNullOrEmpty(table))
                return "";
            var result = string.Empty;
            // Each comma-separated item is split on a space into name and alias: "sys_user
            // u,sys_org" gives ('sys_user','u'),('sys_org','').
            var s = table.Split(',');
            foreach (var v in s)
            {
                var ts = v.Split(' ');
                result += "('" + ts[0] + "','" + (ts.Length <= 1 ? "" : ts[1]) + "')" + ",";
            }
            // Removes the last comma; empty input has already returned "".
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);
            return result;
        }
    }
}
