/*
 * Maps the same SysUserRole table as the Domain entity of that name, but with only Id, UserId and
 * RoleId.
 */
using Newtouch.Infrastructure.EF;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysUserRole")]
    public class SysUserRoleEntity : IEntity<SysUserRoleEntity>
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }
}
