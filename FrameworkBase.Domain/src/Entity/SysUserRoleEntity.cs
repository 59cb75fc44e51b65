/*
 * Maps one SysUserRole row that links a UserId to a RoleId, keyed by Id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysUserRole")]
    public class SysUserRoleEntity : IEntity<SysUserRoleEntity>
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string RoleId { get; set; }
        public string SortCode { get; set; }
        public string CreateUserId { get; set; }
        /// <summary>
        /// These two flags are not nullable, so a new instance starts with both set to false.
        /// </summary>
        public bool IsDeleted { get; set; }
        public bool BasicData { get; set; }
    }
}
