namespace FrameworkBase.Domain.ValueObjects
{
    /// <summary>
    /// A user row with the full name of the user's organization.
    /// </summary>
    public class SysUserVO
    {
        public string Account { get; set; }
        public string OrgFullName { get; set; }
        public int? SfZj { get; set; }
        public bool? IsSfZj { get; set; }
    }
}
