/*
 * Maps one row of the SysUser table for Entity Framework, with Id as the key under Entity
 * Framework's naming convention.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysUser")]
    public class SysUserEntity : IEntity<SysUserEntity>
    {
        public string Id { get; set; }
        public string Account { get; set; }
        public string UserName { get; set; }
        public string zt { get; set; }
        public string OrganizeId { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// This is nullable, so a row with no value here reads as null rather than 0.
        /// </summary>
        public int? SfZj { get; set; }
    }
}
