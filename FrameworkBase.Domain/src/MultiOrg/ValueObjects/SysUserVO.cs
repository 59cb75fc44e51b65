/*
 * Returned by GetPagintionUserList, this is a flat copy of SysUserVEntity without the OrganizeId
 * and LanguageType fields.
 */
namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SysUserVO
    {
        public string Id { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string Name { get; set; }
        public string zt { get; set; }
    }
}
