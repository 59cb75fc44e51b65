/*
 * Maps one SysUserV row and implements IEntity<T>; CheckLogin, MsSsoLogin and MsSso all return
 * this type.
 */
using Newtouch.Infrastructure.EF;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysUserV")]
    public class SysUserVEntity : IEntity<SysUserVEntity>
    {
        public string Id { get; set; }
        public string OrganizeId { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string Name { get; set; }
        public string LanguageType { get; set; }
        public string zt { get; set; }
    }
}
