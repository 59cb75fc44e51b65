using Newtouch.Infrastructure.EF;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    /// <summary>
    /// A user's salted password, and the failed sign-ins in a row up to the last one, LastErrorTime.
    /// </summary>
    [Table("SysUserLogOn")]
    public class SysUserLogOnEntity : IEntity<SysUserLogOnEntity>
    {
        [Key]
        public string UserId { get; set; }
        public string UserPassword { get; set; }
        public string UserSecretkey { get; set; }
        public int? ErrorTimes { get; set; }
        public DateTime? LastErrorTime { get; set; }
    }
}
