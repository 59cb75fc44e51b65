/*
 * Maps one SysConfig row, keyed by Id, that holds a Code, Name and string Value for an
 * organization. ISysConfigDmnService lists these by keyword and organization.
 */
using Newtouch.Infrastructure.EF;
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysConfig")]
    public class SysConfigEntity : IEntity<SysConfigEntity>
    {
        public string Id { get; set; }
        public string OrganizeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string zt { get; set; }
    }
}
