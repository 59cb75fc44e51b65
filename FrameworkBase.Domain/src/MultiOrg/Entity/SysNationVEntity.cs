/*
 * Maps one SysNationV row; GetmzList lists these and takes no organization argument.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysNationV")]
    public class SysNationVEntity
    {
        public string mzCode { get; set; }
        public string mzmc { get; set; }
        public string zt { get; set; }
    }
}
