/*
 * Reads catalogue-comparison data, where main records group detail rows by organization, Code and
 * TTMark. One lookup returns active details, and an overload searches that list in memory for a
 * single itemCode. Other queries list the active mains or all of an organization's details.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace FrameworkBase.MultiOrg.DmnService
{
    public class TTCataloguesComparisonDmnService : DmnServiceBase, ITTCataloguesComparisonDmnService
    {
        /// <summary>
        /// This overload narrows the lookup to one itemCode and returns a single FirstSecondThird.
        /// The overload without itemCode returns the detail entities for the code instead.
        /// </summary>
        public FirstSecondThird GetTTItem(string orgId, string code, string itemCode, string TTMark)
        {
            // The detail list for the code is loaded in full and then searched in memory.
            // List.Find returns the first match, so when itemCode appears more than once only the
            // earliest row counts.
            var item = GetTTItem(orgId, code, TTMark).Find(p => p.ItemCode == itemCode);
            // ItemCode maps to First, TTItemCode to Second and TTItemName to Third.
            return item == null ? null : new FirstSecondThird { First = item.ItemCode, Second = item.TTItemCode, Third = item.TTItemName };
        }

        public List<TTCataloguesComparisonDetailEntity> GetTTItem(string orgId, string code, string TTMark)
        {
            // A detail row counts only when both it and its main record have zt='1' and the main
            // matches the organization, Code and TTMark.
            var sql = @"select d.* from TTCataloguesComparisonDetail d join TTCataloguesComparisonMain m on m.Id=d.MainId
where m.OrganizeId=@orgId and m.Code=@code and m.TTMark=@TTMark and m.zt='1' and d.zt='1'";
            return FindList<TTCataloguesComparisonDetailEntity>(sql, new SqlParameter("@orgId", orgId), new SqlParameter("@code", code), new SqlParameter("@TTMark", TTMark));
        }

        public IList<TTCataloguesComparisonMainEntity> GetValidMainList(string orgId)
        {
            return FindList<TTCataloguesComparisonMainEntity>("select * from TTCataloguesComparisonMain where OrganizeId=@orgId and zt='1'", new SqlParameter("@orgId", orgId));
        }

        /// <summary>
        /// 获得全部明细
        /// </summary>
        public IList<TTCataloguesComparisonDetailEntity> GetDetailListByOrgId(string orgId)
        {
            // Unlike GetTTItem, this filters only on OrganizeId. It checks neither zt nor the main
            // record.
            return FindList<TTCataloguesComparisonDetailEntity>("select * from TTCataloguesComparisonDetail where OrganizeId=@orgId", new SqlParameter("@orgId", orgId));
        }
    }
}
