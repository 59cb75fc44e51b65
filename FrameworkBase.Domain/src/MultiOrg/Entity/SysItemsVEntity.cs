/*
 * Maps one SysItemsV row, returned by GetValidItemTypeList; unlike the detail view, it carries no
 * organization id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace FrameworkBase.MultiOrg.Domain.Entity
{
    [Table("SysItemsV")]
    public class SysItemsVEntity
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string zt { get; set; }
    }
}
