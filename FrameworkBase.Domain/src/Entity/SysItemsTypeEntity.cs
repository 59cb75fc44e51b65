/*
 * Maps a SysItemsType row: a coded, named type with parent, description, numeric Type and
 * BelongSystem text. It also has four nullable state fields, Status, EnabledMark, IsEnabled and
 * IsCheck, each null when unset.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysItemsType")]
    public class SysItemsTypeEntity : IEntity<SysItemsTypeEntity>
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string ItemName { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public string Description { get; set; }
        public int? Type { get; set; }
        public bool? IsCheck { get; set; }
        public int? Status { get; set; }
        public bool? EnabledMark { get; set; }
        public bool? IsEnabled { get; set; }
        public string BelongSystem { get; set; }
    }
}
