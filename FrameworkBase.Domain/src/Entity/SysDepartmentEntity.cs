/*
 * Maps a SysDepartment row with code, name, parent, sort order, company and status, plus
 * F_-prefixed columns such as F_Code, F_Name and F_Status.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysDepartment")]
    public class SysDepartmentEntity : IEntity<SysDepartmentEntity>
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public int? SortCode { get; set; }
        public string CompanyId { get; set; }
        public int? Status { get; set; }
        /// <summary>
        /// The F_ properties are separate columns; nothing in this class keeps them in step with
        /// Code, Name or Status.
        /// </summary>
        public string F_EnCode { get; set; }
        public string F_Code { get; set; }
        public string F_Name { get; set; }
        public string F_Nature { get; set; }
        public string F_Manager { get; set; }
        public int? F_Status { get; set; }
        public bool? F_DeleteMark { get; set; }
        public bool? F_EnabledMark { get; set; }
    }
}
