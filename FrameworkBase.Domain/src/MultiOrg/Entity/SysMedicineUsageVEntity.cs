/*
 * Maps one SysMedicineUsageV row, whose yfCode uses the same field name as
 * SysMedicineFormulationUsageVEntity.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysMedicineUsageV")]
    public class SysMedicineUsageVEntity
    {
        public string yfCode { get; set; }
        public string yfmc { get; set; }
        public string zt { get; set; }
    }
}
