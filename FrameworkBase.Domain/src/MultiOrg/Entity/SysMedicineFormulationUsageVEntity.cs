/*
 * Maps one SysMedicineFormulationUsageV row that pairs a jxCode with a yfCode;
 * GetMediFormlUsageList takes no organization argument.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysMedicineFormulationUsageV")]
    public class SysMedicineFormulationUsageVEntity
    {
        public string jxCode { get; set; }
        public string yfCode { get; set; }
        public string zt { get; set; }
    }
}
