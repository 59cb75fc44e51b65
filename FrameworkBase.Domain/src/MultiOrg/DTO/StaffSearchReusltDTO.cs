/*
 * Holds one staff search hit, the element type that GetSatffList returns.
 */
namespace FrameworkBase.MultiOrg.Domain.DTO
{
    public class StaffSearchReusltDTO
    {
        public string StaffId { get; set; }
        public string gh { get; set; }
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }
}
