/*
 * Maps one user's sign-in record in the SysUserLogOn table, linked to a user through UserId, with
 * Id as the key under Entity Framework's naming convention. The MultiOrg namespace maps the same
 * table with UserId as its key instead.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysUserLogOn")]
    public class SysUserLogOnEntity : IEntity<SysUserLogOnEntity>
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string UserPassword { get; set; }
        public string UserSecretkey { get; set; }
        public string Salt { get; set; }
        public string F_UserPassword { get; set; }
        public string F_UserSecretkey { get; set; }
        /// <summary>
        /// These flags are bool?, so each has three states; every check has to decide how null
        /// counts.
        /// </summary>
        public bool? LockFlag { get; set; }
        public bool? Locked { get; set; }
        public bool? DeleteMark { get; set; }
        /// <summary>
        /// ErrorTimes is nullable, so code that adds to it must treat null as a start value.
        /// </summary>
        public int? ErrorTimes { get; set; }
        public DateTime? LastVisit { get; set; }
        public DateTime? PreviousVisit { get; set; }
        public int? F_LogOnCount { get; set; }
        public DateTime? F_LastVisitTime { get; set; }
        public DateTime? F_PreviousVisitTime { get; set; }
        public DateTime? ChangePasswordDate { get; set; }
        public int? IsOnlyLogin { get; set; }
    }
}
