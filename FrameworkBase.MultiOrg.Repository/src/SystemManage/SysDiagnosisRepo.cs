/*
 * Looks up diagnosis rows for one organization in the SysDiagnosisV view, passing parameterized
 * SQL to the FindList and FirstOrDefault helpers inherited from RepositoryBase. GetList runs a
 * filtered search, while GetEntityByCode, SelectData and SelectDataByICD10 each fetch one row by
 * diagnosis code or by ICD10 value.
 */
using System.Collections.Generic;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Infrastructure;
using FrameworkBase.MultiOrg.Domain.IRepository;
using System.Data.SqlClient;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 诊断数据库交互
    /// </summary>
    public class SysDiagnosisRepo : RepositoryBase<SysDiagnosisVEntity>, ISysDiagnosisRepo
    {
        public SysDiagnosisRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取诊断列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="zdlx">诊断类型</param>
        /// <param name="ybnhlx">医保农合类型</param>
        public IList<SysDiagnosisVEntity> GetList(string orgId, string keyword, string zdlx = null, string ybnhlx = null)
        {
            // An empty @zdlx or @ybnhlx turns its filter off inside the SQL itself, so one fixed
            // statement serves every combination of filters. For example, a null zdlx is sent as
            // "", which makes (@zdlx='' or ...) true for every row. Note that zdlx is compared
            // with the synxzd column.
            string sql = "select * from SysDiagnosisV where (zdmc like '%'+@keyword+'%' " +
                            "or pym like '%'+@keyword+'%' or zddm like '%'+@keyword+'%') and orgId=@orgId " +
                            "and (@zdlx='' or synxzd=@zdlx) and (@ybnhlx='' or ybnhlx=@ybnhlx)";
            var parms = new SqlParameter[] {
                                            new SqlParameter("@keyword",keyword ?? ""),
                                            new SqlParameter("@orgId",orgId),
                                            new SqlParameter("@zdlx",zdlx ?? ""),
                                            new SqlParameter("@ybnhlx",ybnhlx ?? "")
                                           };
            return this.FindList<SysDiagnosisVEntity>(sql, parms);
        }

        /// <summary>
        /// 根据code获取诊断信息
        /// </summary>
        public SysDiagnosisVEntity GetEntityByCode(string orgId, string code)
        {
            // Unlike SelectData, this statement has no TOP 1 and passes orgId without a null
            // fallback. A null code is sent as "", so it only finds rows whose ZDDM is empty.
            string sql = "SELECT * FROM [dbo].[SysDiagnosisV] WHERE [ZDDM] = @ZDDM AND [orgid] = @orgId";
            var parms = new SqlParameter[] {
                                            new SqlParameter("@ZDDM",code??""),
                                            new SqlParameter("@orgId",orgId)
                                           };
            return this.FirstOrDefault<SysDiagnosisVEntity>(sql, parms);
        }

        /// <summary>
        /// 根据诊断编码查询详细到信息
        /// </summary>
        public SysDiagnosisVEntity SelectData(string orgId, string code)
        {
            var sql = @"select top 1 *  from [dbo].[SysDiagnosisV] where ZDDM = @code and orgid = @orgId";
            return FirstOrDefault<SysDiagnosisVEntity>(sql, new SqlParameter("@code", code ?? ""), new SqlParameter("@orgId", orgId ?? ""));
        }

        /// <summary>
        /// 根据诊断icd10信息查询详细到信息
        /// </summary>
        public SysDiagnosisVEntity SelectDataByICD10(string orgId, string icd10)
        {
            // Has the same shape as SelectData but is keyed on the ICD10 column, and null
            // arguments are sent as empty strings rather than skipped.
            var sql = @"select top 1 *  from [dbo].[SysDiagnosisV] where ICD10 = @icd10 and orgid = @orgId";
            return FirstOrDefault<SysDiagnosisVEntity>(sql, new SqlParameter("@icd10", icd10 ?? ""), new SqlParameter("@orgId", orgId ?? ""));
        }
    }
}
