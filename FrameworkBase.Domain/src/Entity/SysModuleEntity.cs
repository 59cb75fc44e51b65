/*
 * Maps a SysModule row: a menu or function entry with parent, target, sort, icon and flags, plus a
 * parallel set of F_-prefixed columns. RoleAuthorizeApp links a grant to a module when the grant's
 * ItemId equals the module's Id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysModule")]
    public class SysModuleEntity : IEntity<SysModuleEntity>
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string Target { get; set; }
        /// <summary>
        /// RoleAuthorizeApp counts a module only when zt is "1"; for any other value, every role's
        /// grants on it are skipped.
        /// </summary>
        public string zt { get; set; }
        public int? px { get; set; }
        public bool? IsAuthorize { get; set; }
        /// <summary>
        /// Compared with the requested action after removing everything from the first '?'. An
        /// empty value never matches.
        /// </summary>
        public string AuthorizeUrl { get; set; }
        public bool DeleteMark { get; set; }
        public string AddUser { get; set; }
        public DateTime? AddDate { get; set; }
        public string EnCode { get; set; }
        public string FullName { get; set; }
        public bool? EnabledMark { get; set; }
        public bool? IsMenu { get; set; }
        public int? SortCode { get; set; }
        public string Icon { get; set; }
        public string F_ParentId { get; set; }
        public string F_Code { get; set; }
        public string F_Name { get; set; }
        public string F_FullName { get; set; }
        public string F_Icon { get; set; }
        public string F_UrlAddress { get; set; }
        public string F_Target { get; set; }
        public int? F_SortCode { get; set; }
        public bool? F_EnabledMark { get; set; }
        public bool? F_DeleteMark { get; set; }
        public string F_Description { get; set; }
    }
}
