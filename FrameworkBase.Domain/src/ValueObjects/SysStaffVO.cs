/*
 * Carries one entry of ISysStaffDmnService.GetPaginationStaffList. Every column is a settable
 * property, and the dates and flags are nullable.
 */
using System;

namespace FrameworkBase.Domain.ValueObjects
{
    /// <summary>
    /// A staff row as a query reads it, with the names of the staff's positions (Zhwzmc), duties
    /// (Zwmc) and supervisor.
    /// </summary>
    public class SysStaffVO
    {
        public string Id { get; set; }
        public string Xm { get; set; }
        public string Py { get; set; }
        public string Xb { get; set; }
        public string Rybm { get; set; }
        public string Title { get; set; }
        public string Zgxklb { get; set; }
        public string Bzlb { get; set; }
        public string Sfzjh { get; set; }
        /// <summary>
        /// This is a nullable DateTime, so a missing date reads as null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? Bysj { get; set; }
        public string Byyx { get; set; }
        public DateTime? Xxxgrq { get; set; }
        public string Rycbcsbz { get; set; }
        public string Zt { get; set; }
        public string SrcSysId { get; set; }
        public string CreateUser { get; set; }
        public string UpdateUser { get; set; }
        /// <summary>
        /// DeleteMark is an int? here but a bool? on SysUserLogOnEntity, so the two cannot be
        /// compared directly.
        /// </summary>
        public int? DeleteMark { get; set; }
        public DateTime? DeleteTime { get; set; }
        public string DeleteRemark { get; set; }
        public string Zhwzmc { get; set; }
        public string Zwmc { get; set; }
        public string Supervisor_Name { get; set; }
        /// <summary>
        /// IsAppOnlyLogin is an int?, like IsOnlyLogin on SysUserStaffEntity, while IsAppConfig is
        /// a bool?.
        /// </summary>
        public int? IsAppOnlyLogin { get; set; }
        public bool? IsAppConfig { get; set; }
    }
}
