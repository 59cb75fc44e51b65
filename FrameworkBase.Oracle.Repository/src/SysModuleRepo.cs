/*
 * Reads and saves module records in the SysModule table. GetList returns every row and
 * GetValidList only rows that are not deleted and are enabled, both through raw SQL ordered by
 * F_SortCode ascending. SubmitForm updates the stored row when a key is given and inserts a new
 * one otherwise.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysModuleRepo : RepositoryBase<SysModuleEntity>, ISysModuleRepo
    {
        public SysModuleRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public List<SysModuleEntity> GetList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM SysModule ");
            // No parameters are needed, so the null-conditional passes null rather than an empty
            // array to FindList.
            List<OracleParameter> parameter = null;
            strSql.Append("ORDER BY F_SortCode ASC ");
            return base.FindList<SysModuleEntity>(strSql.ToString(), parameter?.ToArray());
        }

        public List<SysModuleEntity> GetValidList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM SysModule WHERE F_DeleteMark=0 AND F_EnabledMark=1 ");
            List<OracleParameter> parameter = null;
            strSql.Append("ORDER BY F_SortCode ASC ");
            return base.FindList<SysModuleEntity>(strSql.ToString(), parameter?.ToArray());
        }

        public void SubmitForm(SysModuleEntity entity, string keyValue)
        {
            if (!string.IsNullOrEmpty(keyValue))
            {
                // The stored row is loaded and only the editable fields are copied onto it, so
                // columns not listed here, such as F_DeleteMark, keep their saved values.
                var t = base.FindEntity(keyValue);
                t.F_ParentId = entity.F_ParentId;
                t.F_Code = entity.F_Code;
                t.F_Name = entity.F_Name;
                t.F_FullName = entity.F_FullName;
                t.F_Icon = entity.F_Icon;
                t.F_UrlAddress = entity.F_UrlAddress;
                t.F_Target = entity.F_Target;
                t.F_SortCode = entity.F_SortCode;
                t.F_EnabledMark = entity.F_EnabledMark;
                t.F_Description = entity.F_Description;
                // Modify runs on the loaded entity before Update, so whatever it sets is written
                // together with the copied fields.
                t.Modify(keyValue);
                this.Update(t);
            }
            else
            {
                // Create runs before Insert so any values it sets on the entity are part of the
                // inserted row.
                entity.Create();
                this.Insert(entity);
            }
        }
    }
}
