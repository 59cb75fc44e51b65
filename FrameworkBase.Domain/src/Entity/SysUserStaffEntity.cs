/*
 * Maps one SysUserStaff row that links a UserId to a StaffId, keyed by Id under Entity Framework's
 * convention.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysUserStaff")]
    public class SysUserStaffEntity : IEntity<SysUserStaffEntity>
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string StaffId { get; set; }
        public int? IsOnlyLogin { get; set; }
    }
}
