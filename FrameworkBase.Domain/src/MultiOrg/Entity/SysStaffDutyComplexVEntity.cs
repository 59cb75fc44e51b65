using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    /// <summary>
    /// A staff member with one of the staff member's duties.
    /// </summary>
    [Table("SysStaffDutyComplexV")]
    public class SysStaffDutyComplexVEntity
    {
        public string OrganizeId { get; set; }
        public string StaffId { get; set; }
        public string gh { get; set; }
        public string StaffName { get; set; }
        public string DutyCode { get; set; }
        public string DutyName { get; set; }
    }
}
