using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using System.Collections.Generic;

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
            return null;
        }

        public List<TTCataloguesComparisonDetailEntity> GetTTItem(string orgId, string code, string TTMark)
        {
            return null;
        }

        public IList<TTCataloguesComparisonMainEntity> GetValidMainList(string orgId)
        {
            return null;
        }

        /// <summary>
        /// 获得全部明细
        /// </summary>
        public IList<TTCataloguesComparisonDetailEntity> GetDetailListByOrgId(string orgId)
        {
            return null;
        }
    }
}
