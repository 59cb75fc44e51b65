/*
 * Reads and saves module records. Both list methods run the same raw SQL, which selects Sys_Module
 * rows whose DeleteMark is 0. SubmitForm either updates the stored row found by its key or inserts
 * a new one.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameworkBase.Repository
{
    public sealed class SysModuleRepo : RepositoryBase<SysModuleEntity>, ISysModuleRepo
    {
        public SysModuleRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public List<SysModuleEntity> GetList()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("SELECT * FROM Sys_Module ");
            // No parameters are ever added, so null is passed as the parameter array.
            List<System.Data.SqlClient.SqlParameter> list = null;
            stringBuilder.Append(" WHERE DeleteMark = 0 ");
            return base.FindList<SysModuleEntity>(stringBuilder.ToString(), list != null ? list.ToArray() : null);
        }

        public List<SysModuleEntity> GetValidList()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("SELECT * FROM Sys_Module ");
            List<System.Data.SqlClient.SqlParameter> list = null;
            stringBuilder.Append(" WHERE DeleteMark = 0 ");
            return base.FindList<SysModuleEntity>(stringBuilder.ToString(), list != null ? list.ToArray() : null);
        }

        public void SubmitForm(SysModuleEntity entity, string keyValue)
        {
            // A non-empty keyValue means an edit: the stored row is loaded and its fields are
            // overwritten. A null or empty keyValue means a new record.
            if (!string.IsNullOrEmpty(keyValue))
            {
                SysModuleEntity sysModuleEntity = base.FindEntity(keyValue);
                // AddUser and AddDate keep their stored values when the incoming entity leaves
                // them null. The fields below are copied as given, nulls included.
                sysModuleEntity.AddUser = entity.AddUser ?? sysModuleEntity.AddUser;
                sysModuleEntity.AddDate = entity.AddDate ?? sysModuleEntity.AddDate;
                sysModuleEntity.EnCode = entity.EnCode;
                sysModuleEntity.FullName = entity.FullName;
                sysModuleEntity.EnabledMark = entity.EnabledMark;
                sysModuleEntity.IsMenu = entity.IsMenu;
                sysModuleEntity.F_Description = entity.F_Description;
                sysModuleEntity.SortCode = entity.SortCode;
                sysModuleEntity.Icon = entity.Icon;
                sysModuleEntity.Modify(keyValue);
                Update(sysModuleEntity, null, null, true);
            }
            else
            {
                // A new entity goes through Create before Insert, as the edit path calls Modify
                // before Update.
                entity.Create(true, null, default(bool?));
                base.Insert(entity);
            }
        }
    }
}
