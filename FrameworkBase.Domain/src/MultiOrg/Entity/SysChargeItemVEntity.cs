/*
 * Maps one row of the SysChargeItemV view and does not implement IEntity<T>. SelectSfxm returns
 * these for an sfdlCode and an organization, with the code given first.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysChargeItemV")]
    public class SysChargeItemVEntity
    {
        public string sfxmCode { get; set; }
        public string sfxmmc { get; set; }
        public string py { get; set; }
        public string sfdlCode { get; set; }
        public string dw { get; set; }
        public decimal? dj { get; set; }
        public string OrganizeId { get; set; }
        public string zt { get; set; }
    }
}
