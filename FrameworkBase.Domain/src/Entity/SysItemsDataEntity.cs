/*
 * Maps a SysItemsData row: a coded, named entry with ItemId, ItemCode and ParentId text, spelling,
 * sort order, remark and flags.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysItemsData")]
    public class SysItemsDataEntity : IEntity<SysItemsDataEntity>
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemCode { get; set; }
        public string ParentId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string SimpleSpelling { get; set; }
        public bool? IsDefault { get; set; }
        public string Remark { get; set; }
        public string Description { get; set; }
        public int? SortCode { get; set; }
        /// <summary>
        /// DeleteMark is a non-nullable bool, unlike IsDefault and IsValid, so it reads false when
        /// unset.
        /// </summary>
        public bool DeleteMark { get; set; }
        public bool? IsValid { get; set; }
    }
}
