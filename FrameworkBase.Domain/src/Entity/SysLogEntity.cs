/*
 * Maps a SysLog row. CheckLogin reads rows by Type, Account and CreateTime, and treats only a
 * Result of true as a successful sign-in.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysLog")]
    public class SysLogEntity : IEntity<SysLogEntity>
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Account { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? CreateTime { get; set; }
        public bool? Result { get; set; }
    }
}
