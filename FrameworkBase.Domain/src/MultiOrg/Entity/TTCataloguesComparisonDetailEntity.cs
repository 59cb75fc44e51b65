/*
 * Maps one TTCataloguesComparisonDetail row that pairs a local ItemCode and ItemName with a
 * TTItemCode and TTItemName, scoped by OrganizeId. The detail lookups of
 * ITTCataloguesComparisonDmnService return these rows.
 */
using Newtouch.Infrastructure.EF;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("TTCataloguesComparisonDetail")]
    public class TTCataloguesComparisonDetailEntity : IEntity<TTCataloguesComparisonDetailEntity>
    {
        public string Id { get; set; }
        public string MainId { get; set; }
        public string OrganizeId { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string TTItemCode { get; set; }
        public string TTItemName { get; set; }
        public string zt { get; set; }
    }
}
