/*
 * Maps a role grant. RoleAuthorizeApp uses only rows with zt "1", and only when ItemId equals an
 * active module's Id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysRoleAuthorize")]
    public class SysRoleAuthorizeEntity : IEntity<SysRoleAuthorizeEntity>
    {
        public string Id { get; set; }
        public string RoleId { get; set; }
        public string ItemId { get; set; }
        public int? ItemType { get; set; }
        public string zt { get; set; }
    }
}
