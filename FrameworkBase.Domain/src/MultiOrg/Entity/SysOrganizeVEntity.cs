/*
 * Maps one SysOrganizeV row, which has a ParentId and a Category; ISysOrganizeDmnService returns
 * lists of these by parent organization or by user.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysOrganizeV")]
    public class SysOrganizeVEntity
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string zt { get; set; }
    }
}
