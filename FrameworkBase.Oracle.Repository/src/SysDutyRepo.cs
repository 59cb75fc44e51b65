/*
 * Reads and saves duty records in an Oracle database. The two list methods build SQL on the
 * entity's base query, keep only rows with F_Status=1, and add an optional keyword filter.
 * SubmitForm updates a stored record when a key is given and inserts the given entity otherwise.
 * In both cases it first rejects a code that another record already uses.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysDutyRepo : RepositoryBase<SysDutyEntity>, ISysDutyRepo, IRepositoryBase<SysDutyEntity>
    {
        public SysDutyRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory) { }

        /// <summary>
        /// Returns every row with F_Status=1 when the keyword is null or empty.
        /// </summary>
        public IList<SysDutyEntity> GetList(string keyword = null)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(SysDutyEntity.GetBaseSql() + " WHERE F_Status=1 ");
            List<OracleParameter> paras = new List<OracleParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                // A row matches when its code, query code or name contains the trimmed keyword.
                sqlBuilder.Append(" AND  (F_Code  LIKE   '%' || :KeyWord || '%' OR F_QueryCode LIKE '%' ||  :KeyWord || '%' OR F_Name LIKE '%' || :KeyWord || '%')");
                paras.Add(new OracleParameter("Keyword", "%" + keyword.Trim() + "%"));
            }
            return this.FindList<SysDutyEntity>(sqlBuilder.ToString(), paras == null ? null : paras.ToArray());
        }

        public IList<SysDutyEntity> GetValidList(string keyword = null)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Same as GetList, except disabled rows (F_EnabledMark other than 1) are also left
            // out.
            sqlBuilder.Append(SysDutyEntity.GetBaseSql() + " WHERE F_Status=1 AND F_EnabledMark = 1 ");
            List<OracleParameter> paras = new List<OracleParameter>();
            if (!string.IsNullOrEmpty(keyword))
            {
                sqlBuilder.Append(" AND  (F_Code  LIKE   '%' || :KeyWord || '%' OR F_QueryCode LIKE '%' ||  :KeyWord || '%' OR F_Name LIKE '%'  || :KeyWord || '%')");
                paras.Add(new OracleParameter("Keyword", "%" + keyword.Trim() + "%"));
            }
            return this.FindList<SysDutyEntity>(sqlBuilder.ToString(), paras == null ? null : paras.ToArray());
        }

        /// <summary>
        /// A non-empty keyValue means update, and a null or empty one means insert.
        /// </summary>
        public void SubmitForm(SysDutyEntity entity, string keyValue)
        {
            if (!string.IsNullOrEmpty(keyValue))
            {
                // The record being edited is excluded from the check, so saving it with its own
                // unchanged code passes.
                if (IQueryable().Any(s => s.Code == entity.Code && s.Id != keyValue))
                {
                    throw new FailedException("编码已存在");
                }
                // Only these five fields are copied from the input, and the stored row keeps every
                // other value.
                SysDutyEntity thisEntity = this.FindEntity(keyValue);
                thisEntity.Code = entity.Code;
                thisEntity.Name = entity.Name;
                thisEntity.QueryCode = entity.QueryCode;
                thisEntity.EnabledMark = entity.EnabledMark;
                thisEntity.Remark = entity.Remark;
                thisEntity.Modify(keyValue);
                base.Update(thisEntity);
            }
            else
            {
                // New codes are checked against all rows, whatever their status.
                if (IQueryable().Any(s => s.Code == entity.Code))
                {
                    throw new FailedException("编码已存在");
                }
                entity.Create();
                this.Insert(entity);
            }
        }
    }
}
