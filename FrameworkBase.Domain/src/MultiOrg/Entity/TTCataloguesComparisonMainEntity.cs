/*
 * Maps one TTCataloguesComparisonMain row that has a Code, a Name and a TTMark for an
 * organization. GetValidMainList returns these rows for one organization id.
 */
using Newtouch.Infrastructure.EF;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("TTCataloguesComparisonMain")]
    public class TTCataloguesComparisonMainEntity : IEntity<TTCataloguesComparisonMainEntity>
    {
        public string Id { get; set; }
        public string OrganizeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string TTMark { get; set; }
        public string zt { get; set; }
    }
}
