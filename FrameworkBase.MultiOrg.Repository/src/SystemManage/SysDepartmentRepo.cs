/*
 * Reads department data for one organization from the SysDepartmentV view and the sysDepartment
 * table. Each method builds parameterized SQL and hands it to the FindList or FirstOrDefault
 * helpers inherited from RepositoryBase, and every query is scoped by orgId. GetList applies
 * optional status and keyword filters. The single-value lookups return a name, an entity or a
 * code, and the two code lookups return null on empty input without running a query.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 科室数据库交互
    /// </summary>
    public sealed class SysDepartmentRepo : RepositoryBase<SysDepartmentVEntity>, ISysDepartmentRepo
    {
        public SysDepartmentRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        public IList<SysDepartmentVEntity> GetList(string orgId, string zt = null, string keyword = null)
        {
            string sql = "SELECT [BMDM],[BMMC],[ZT],[ZXSJ],SortCode,orgId,QDDM,QDMC,OrgName FROM [dbo].[SysDepartmentV] WHERE orgId = @orgId";
            IList<SqlParameter> pList = new List<SqlParameter>();
            pList.Add(new SqlParameter("@orgId", orgId));
            if (!(zt == null || zt.Trim() == ""))
            {
                sql += " and ZT=@zt";
                pList.Add(new SqlParameter("@zt", zt));
            }
            if (!(keyword == null || keyword.Trim() == ""))
            {
                // The keyword is matched as a substring of either the department name or the sort
                // code.
                sql += " and (BMMC like '%'+@keyword+'%' or sortCode like '%'+@keyword+'%')";
                pList.Add(new SqlParameter("@keyword", "%" + keyword + "%"));
            }
            return this.FindList<SysDepartmentVEntity>(sql, pList != null ? pList.ToArray() : null);
        }

        /// <summary>
        /// 根据科室编码获取名称
        /// </summary>
        /// <param name="code">科室编码</param>
        /// <param name="orgId">医院id</param>
        public string GetNameByCode(string code, string orgId)
        {
            // A null or empty code or orgId returns null before any query runs, but a
            // whitespace-only value passes this check and is queried as is.
            if (code == null || code == "" || orgId == null || orgId == "")
            {
                return null;
            }
            // Queries the base sysDepartment table and matches on bmDm, whereas GetEntityByCode
            // and GetCodeByNameFirstOrDefault match on the view's QDDM column.
            string sql = "select bmMc from sysDepartment where orgId=@orgId and bmDm=@code";
            var parms = new SqlParameter[] {
                                            new SqlParameter("@orgId",orgId),
                                            new SqlParameter("@code",code)
                                           };
            return this.FirstOrDefault<string>(sql, parms);
        }

        /// <summary>
        /// 根据科室编码获取科室实体
        /// </summary>
        /// <param name="code">科室编码 视图SysDepartmentV中的[QDDM]</param>
        /// <param name="orgId">医院id</param>
        public SysDepartmentVEntity GetEntityByCode(string code, string orgId)
        {
            if (code == null || code == "" || orgId == null || orgId == "")
            {
                return null;
            }
            string sql = "SELECT TOP 1 * FROM [dbo].[SysDepartmentV] WHERE orgId = @orgId AND [QDDM] = @code";
            var parms = new SqlParameter[] {
                                            new SqlParameter("@orgId",orgId),
                                            new SqlParameter("@code",code)
                                           };
            return this.FirstOrDefault<SysDepartmentVEntity>(sql, parms);
        }

        /// <summary>
        /// 选择科室
        /// </summary>
        /// <param name="name">科室名称</param>
        /// <param name="orgId">医院id</param>
        public string GetCodeByNameFirstOrDefault(string name, string orgId)
        {
            // This method has no empty-input guard. When several departments share a name, TOP 1
            // without ORDER BY leaves it to the database which QDDM is returned.
            string sql = "SELECT TOP 1 QDDM FROM [dbo].[SysDepartmentV] WHERE orgId = @orgId AND BMMC = @name";
            var parms = new SqlParameter[] {
                                            new SqlParameter("@orgId",orgId),
                                            new SqlParameter("@name",name)
                                           };
            return this.FirstOrDefault<string>(sql, parms);
        }
    }
}
