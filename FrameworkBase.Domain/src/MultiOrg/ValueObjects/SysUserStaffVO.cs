/*
 * Pairs one user account with one staff member; GetSatffVOListByOrg returns lists of these.
 */
namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SysUserStaffVO
    {
        public string UserId { get; set; }
        public string Account { get; set; }
        public string StaffId { get; set; }
        public string gh { get; set; }
        public string StaffName { get; set; }
    }
}
