/*
 * Maps one SysItemsDetailV row; IItemDmnService returns these by organization or top organization,
 * optionally by item code and by zt.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysItemsDetailV")]
    public class SysItemsDetailVEntity
    {
        public string ItemCode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string OrganizeId { get; set; }
        public string zt { get; set; }
    }
}
