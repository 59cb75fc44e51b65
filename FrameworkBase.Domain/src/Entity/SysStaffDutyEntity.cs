/*
 * Maps a SysStaffDuty row that pairs a StaffId with a DutyId; Sort is held as text, not a number.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysStaffDuty")]
    public class SysStaffDutyEntity : IEntity<SysStaffDutyEntity>
    {
        public string Id { get; set; }
        public string StaffId { get; set; }
        public string DutyId { get; set; }
        public string Sort { get; set; }
    }
}
