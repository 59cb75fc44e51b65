/*
 * Maps one SysChargeCategoryV row; SelectSfdl returns these for one organization, and the class
 * implements no IEntity<T>.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysChargeCategoryV")]
    public class SysChargeCategoryVEntity
    {
        public string dlCode { get; set; }
        public string dlmc { get; set; }
        public string OrganizeId { get; set; }
        public string zt { get; set; }
    }
}
