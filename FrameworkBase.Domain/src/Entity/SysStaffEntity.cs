/*
 * Maps a SysStaff row: a staff record with short-named personal fields, contact numbers, status,
 * supervisor, source-system and user stamps, and delete mark, time and remark.
 * GetStaffListByUserId returns rows of this type.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysStaff")]
    public class SysStaffEntity : IEntity<SysStaffEntity>
    {
        public string Id { get; set; }
        public string gh { get; set; }
        public string Xm { get; set; }
        public string Py { get; set; }
        public string Xb { get; set; }
        public string Rybm { get; set; }
        public string Title { get; set; }
        public string Zgxklb { get; set; }
        public string Bzlb { get; set; }
        public string Sfzjh { get; set; }
        public DateTime? Bysj { get; set; }
        public string Byyx { get; set; }
        public DateTime? Xxxgrq { get; set; }
        public string Rycbcsbz { get; set; }
        /// <summary>
        /// Zt is text with a capital Z, unlike the zt of the module, role and grant entities.
        /// </summary>
        public string Zt { get; set; }
        public string Tel { get; set; }
        public string Phone { get; set; }
        public string SupervisorId { get; set; }
        public string SrcSysId { get; set; }
        public string CreateUser { get; set; }
        public string UpdateUser { get; set; }
        /// <summary>
        /// DeleteMark is a nullable bool here, so an unset value reads null rather than false.
        /// </summary>
        public bool? DeleteMark { get; set; }
        public DateTime? DeleteTime { get; set; }
        public string DeleteRemark { get; set; }
    }
}
