namespace FrameworkBase.Domain.ValueObjects
{
    public class SysUserStaffVO
    {
        public string StaffName { get; set; }
    }
}
