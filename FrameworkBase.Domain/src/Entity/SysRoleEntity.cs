/*
 * Maps a SysRole row with code, status zt, full name and delete mark, plus F_-prefixed columns
 * held separately.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.Entity
{
    [Table("SysRole")]
    public class SysRoleEntity : IEntity<SysRoleEntity>
    {
        public string Id { get; set; }
        /// <summary>
        /// SubmitForm finds the default role for new users by this Code, among roles whose zt is
        /// "1".
        /// </summary>
        public string Code { get; set; }
        public string zt { get; set; }
        public string FullName { get; set; }
        public bool? DeleteMark { get; set; }
        public string F_EnCode { get; set; }
        public string F_FullName { get; set; }
        public bool? F_DeleteMark { get; set; }
        public bool? F_EnabledMark { get; set; }
    }
}
