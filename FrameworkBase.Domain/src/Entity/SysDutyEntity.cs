/*
 * Maps a SysDuty row: a coded, named duty with query code, status, flags, remark, and create,
 * modify and delete stamps.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysDuty")]
    public class SysDutyEntity : IEntity<SysDutyEntity>
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string QueryCode { get; set; }
        public int? Status { get; set; }
        public bool? EnabledMark { get; set; }
        public string Remark { get; set; }
        public string CreatorId { get; set; }
        public DateTime? CreateDate { get; set; }
        public string ModifyId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string DeleteId { get; set; }
        public DateTime? DeleteDate { get; set; }
        /// <summary>
        /// IsDeleted is a non-nullable bool, so a new instance reads false.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The duties with their columns also under the F_ names that a WHERE clause appended to it uses.
        /// </summary>
        public static string GetBaseSql()
        {
            // Each F_ alias repeats an existing column. A condition such as "WHERE F_Code = @code"
            // appended after the alias t therefore reads the same value as Code.
            return "SELECT * FROM (SELECT d.*, d.Status F_Status, d.Code F_Code, d.QueryCode F_QueryCode, d.Name F_Name, d.EnabledMark F_EnabledMark FROM SysDuty d) t";
        }
    }
}
