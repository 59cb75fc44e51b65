/*
 * Carries the OrgId and Keyword filter passed to IBaseDataDmnService.SelectSfxmYp.
 */
namespace FrameworkBase.MultiOrg.Domain.DTO
{
    public class SelectSfxmYpFilterDTO
    {
        public string OrgId { get; set; }
        public string Keyword { get; set; }
    }
}
