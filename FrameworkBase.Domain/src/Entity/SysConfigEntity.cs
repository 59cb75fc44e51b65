/*
 * Maps a SysConfig row: one setting with Code, ConfigName, Value, Remark and Description, and zt,
 * a status held as text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysConfig")]
    public class SysConfigEntity : IEntity<SysConfigEntity>
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string ConfigName { get; set; }
        public string Value { get; set; }
        public string Remark { get; set; }
        public string Description { get; set; }
        public string zt { get; set; }
    }
}
