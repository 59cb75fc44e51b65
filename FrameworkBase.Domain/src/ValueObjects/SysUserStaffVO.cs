namespace FrameworkBase.Domain.ValueObjects
{
    public class SysUserStaffVO
    {
        public string StaffName { get; set; }

        /// <summary>
        /// The staff table's name column, as a query selecting staff.* gives it.
        /// </summary>
        public string Name { set { StaffName = value; } }
    }
}
