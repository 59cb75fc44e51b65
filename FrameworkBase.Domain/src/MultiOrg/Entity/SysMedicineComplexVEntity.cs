/*
 * Maps one row of the SysMedicineComplexV view, which carries an organization id. GetYpDetails
 * returns a single row of it for an organization id and a ypCode, with the organization id first.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysMedicineComplexV")]
    public class SysMedicineComplexVEntity
    {
        public string ypCode { get; set; }
        public string ypmc { get; set; }
        public string py { get; set; }
        public string jxCode { get; set; }
        public string dw { get; set; }
        public decimal? dj { get; set; }
        public string OrganizeId { get; set; }
        public string zt { get; set; }
    }
}
