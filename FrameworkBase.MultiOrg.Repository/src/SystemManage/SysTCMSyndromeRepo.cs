/*
 * Searches and fetches TCM syndrome records for one organization from the V_SYSTCMSYNDROME view.
 * GetList matches a keyword anywhere in EnCode or FullName through LIKE, while GetEntityByCode
 * needs an exact EnCode. Both build parameter arrays and hand them to the inherited FindList or
 * FirstOrDefault, always together with the organization id.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;
using Newtouch.Tools;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    public class SysTCMSyndromeRepo : RepositoryBase<SysTCMSyndromeVEntity>, ISysTCMSyndromeRepo
    {
        public SysTCMSyndromeRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取中医证型实体列表
        /// </summary>
        /// <param name="orgId">机构Id</param>
        /// <param name="keyword">关键词</param>
        /// <returns></returns>
        public IList<SysTCMSyndromeVEntity> GetList(string orgId, string keyword)
        {
            #region sql
            // The one @key parameter is used for both columns, so a row qualifies when either its
            // code or its name contains the keyword.
            var sql = @"select  * from V_SYSTCMSYNDROME where (EnCode like @key or FullName like @key) and OrganizeId = @orgId";
            #endregion

            #region 参数
            // The keyword is wrapped in % on both sides: "abc" becomes "%abc%". A null keyword
            // concatenates to "%%", which matches every non-null EnCode or FullName.
            DbParameter[] parameter ={
                                     new SqlParameter("@key", "%" + keyword + "%"),
                                     new SqlParameter("@orgId", orgId)
                                     };
            #endregion

            return base.FindList<SysTCMSyndromeVEntity>(sql, parameter);
        }

        /// <summary>
        /// 通过机构id和编码获取中医证型实体
        /// </summary>
        /// <param name="orgId">机构Id</param>
        /// <param name="code">编码</param>
        /// <returns></returns>
        public SysTCMSyndromeVEntity GetEntityByCode(string orgId, string code)
        {
            #region sql
            var sql = @"select  * from V_SYSTCMSYNDROME  where EnCode = @code and OrganizeId = @orgId";
            #endregion

            #region 参数
            // A null code is sent as an empty string, so only rows whose EnCode equals the empty
            // string can match.
            DbParameter[] parameter ={   new SqlParameter("@code", code??""),
                                     new SqlParameter("@orgId", orgId)
                                     };
            #endregion

            // Returns the first matching row, or the default value when no row has that code in
            // the organization.
            return base.FirstOrDefault<SysTCMSyndromeVEntity>(sql, parameter);
        }
    }
}
