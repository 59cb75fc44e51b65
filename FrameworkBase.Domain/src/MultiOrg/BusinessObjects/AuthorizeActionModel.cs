/*
 * Pairs a ModuleId with an EnCode value, as a plain carrier with no behaviour.
 */
namespace FrameworkBase.MultiOrg.Domain.BusinessObjects
{
    public class AuthorizeActionModel
    {
        public string ModuleId { get; set; }
        public string EnCode { get; set; }
    }
}
