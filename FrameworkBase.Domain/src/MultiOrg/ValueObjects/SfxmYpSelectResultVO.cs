/*
 * Result row of IBaseDataDmnService.SelectSfxmYp, with a Type string beside the code, name and a
 * nullable decimal.
 */
namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SfxmYpSelectResultVO
    {
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string py { get; set; }
        public string dw { get; set; }
        public decimal? dj { get; set; }
    }
}
