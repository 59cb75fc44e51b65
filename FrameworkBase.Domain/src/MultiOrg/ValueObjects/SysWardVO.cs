/*
 * Element type of GetWardListByStaffGh, holding a bqCode and a bqmc.
 */
namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SysWardVO
    {
        public string bqCode { get; set; }
        public string bqmc { get; set; }
    }
}
