/*
 * Oracle-backed repository for item-type records. Its two list queries build parameterized SQL
 * limited to Type = 1 and can narrow the result by a keyword matched anywhere in Code or Name. The
 * save method updates the row found by keyValue, or inserts a new entity when keyValue is empty.
 * In both cases it first rejects a Code already used by another row.
 */
using FrameworkBase.Domain.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtouch.Infrastructure.EF;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Newtouch.Core.Common.Exceptions;
using FrameworkBase.Domain;
using FrameworkBase.Infrastructure;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysItemsTypeRepo : RepositoryBase<FrameworkBase.Domain.Entity.SysItemsTypeEntity>, FrameworkBase.Domain.IRepository.ISysItemsTypeRepo
    {
        public SysItemsTypeRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public List<SysItemsTypeEntity> GetList(string keyword = null)
        {
            var sql = new StringBuilder();
            // The trailing space lets the optional AND clause be appended directly.
            sql.Append(@"SELECT * from SysItemsType where Type = 1 ");
            var parameter = new List<OracleParameter>();
            if (!keyword.IsEmpty())
            {
                sql.Append(" AND (Code LIKE :keyword OR Name LIKE :keyword)");
                // The keyword is wrapped in % so LIKE matches it as a substring; for example "ab"
                // becomes "%ab%".
                parameter.Add(new OracleParameter("keyword", '%' + keyword + '%'));
            }
            return this.FindList<SysItemsTypeEntity>(sql.ToString(), parameter.ToArray());
        }

        public List<SysItemsTypeEntity> GetValidList(string keyword = null)
        {
            var sql = new StringBuilder();
            // Same as GetList but also limited to rows with IsEnabled = 1.
            sql.Append(@"SELECT * from SysItemsType where IsEnabled =1 and Type = 1 ");
            var parameter = new List<OracleParameter>();
            if (!keyword.IsEmpty())
            {
                sql.Append(" AND (Code LIKE :keyword OR Name LIKE :keyword)");
                parameter.Add(new OracleParameter("keyword", '%' + keyword + '%'));
            }
            return this.FindList<SysItemsTypeEntity>(sql.ToString(), parameter.ToArray());
        }
        public void SubmitForm(SysItemsTypeEntity entity, string keyValue)
        {
            if (!keyValue.IsEmpty())
            {
                // The duplicate check excludes the row being edited, so saving a record with its
                // own unchanged Code is allowed.
                if (this.IQueryable().Any(x => x.Code == entity.Code && x.Id != keyValue))
                {
                    throw new FailedException("资源类型已存在");
                }
                // Values are copied onto the loaded entity instead of saving the incoming one, so
                // the stored row's other fields are not taken from the input.
                var model = base.FindEntity(keyValue);
                model.Code = entity.Code;
                model.Name = entity.Name;
                model.ParentId = entity.ParentId;
                model.Description = entity.Description;
                model.Type = entity.Type;
                model.IsEnabled = entity.IsEnabled;
                model.BelongSystem = entity.BelongSystem;
                model.Modify(keyValue);
                this.Update(model);
            }
            else
            {
                // Without a keyValue any existing row with the same Code counts as a duplicate.
                if (this.IQueryable().Any(x => x.Code == entity.Code))
                {
                    throw new FailedException("资源类型已存在");
                }
                entity.Create();
                this.Insert(entity);
            }
        }
    }
}
