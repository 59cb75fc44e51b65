/*
 * Element type of both GetStaffByDutyCode overloads, holding one staff member with one duty code
 * and name.
 */
namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SysDutyStaffVO
    {
        public string StaffId { get; set; }
        public string gh { get; set; }
        public string StaffName { get; set; }
        public string DutyCode { get; set; }
        public string DutyName { get; set; }
    }
}
