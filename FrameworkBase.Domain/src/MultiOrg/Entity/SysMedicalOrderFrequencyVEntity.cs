/*
 * Maps one SysMedicalOrderFrequencyV row; GetOrderFrequencyList returns these for a single
 * organization id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysMedicalOrderFrequencyV")]
    public class SysMedicalOrderFrequencyVEntity
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string OrganizeId { get; set; }
        public string zt { get; set; }
    }
}
