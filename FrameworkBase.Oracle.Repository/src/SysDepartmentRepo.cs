/*
 * Reads and writes department rows in T_SYS_DEPARTMENT on Oracle through RepositoryBase. The list
 * methods return either every row or only the valid ones. SubmitForm updates the row keyed by
 * keyValue or inserts a new one, and in both cases rejects a code that is already in use.
 * GetNameByCode returns a department's name and code joined by a space.
 */
namespace FrameworkBase.Oracle.Repository
{
    using FrameworkBase.Domain;
    using FrameworkBase.Domain.Entity;
    using FrameworkBase.Domain.IRepository;
    using FrameworkBase.Infrastructure;
    using Newtouch.Core.Common;
    using Newtouch.Core.Common.Exceptions;
    using global::Oracle.ManagedDataAccess.Client;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public sealed class SysDepartmentRepo : RepositoryBase<SysDepartmentEntity>, ISysDepartmentRepo
    {
        public SysDepartmentRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        public IList<SysDepartmentEntity> GetList(string keyword = null)
        {
            var strSql = new StringBuilder("SELECT ");
            strSql.Append("        a.* ");
            strSql.Append("  FROM T_SYS_DEPARTMENT a ");
            List<OracleParameter> parameter = null;
            return this.FindList<SysDepartmentEntity>(strSql.ToString(), parameter?.ToArray());
        }

        public IList<SysDepartmentEntity> GetValidList(string keyword = null)
        {
            var strSql = new StringBuilder("SELECT ");
            strSql.Append("        a.* ");
            // A row counts as valid only when F_DELETEMARK is 0 and F_ENABLEDMARK is 1.
            strSql.Append("  FROM T_SYS_DEPARTMENT a WHERE  a.F_DELETEMARK=0 AND a.F_ENABLEDMARK=1 ");
            List<OracleParameter> parameter = null;
            return this.FindList<SysDepartmentEntity>(strSql.ToString(), parameter?.ToArray());
        }

        public void SubmitForm(SysDepartmentEntity entity, string keyValue)
        {
            // A non-empty keyValue means edit an existing row, while null or empty means create.
            if (!string.IsNullOrEmpty(keyValue))
            {
                //验证编号是否存在
                if (this.IQueryable().Any(a => a.Code == entity.Code && a.Id != keyValue))
                {
                    // The duplicate check leaves out the row being edited, so an edit that keeps
                    // its own code passes.
                    throw new FailedException("编号已存在");
                }

                // Only the fields copied below are changed on the stored row, so its other columns
                // keep their saved values.
                var existEntity = this.FindEntity(keyValue);

                existEntity.Id = entity.Id;
                existEntity.ParentId = entity.ParentId;
                existEntity.Name = entity.Name;
                existEntity.Code = entity.Code;
                existEntity.SortCode = entity.SortCode;
                existEntity.CompanyId = entity.CompanyId;

                existEntity.Modify(keyValue);
                this.Update(existEntity);
            }
            else
            {
                //验证编号是否存在
                if (this.IQueryable().Any(a => a.Code == entity.Code))
                {
                    // On create, any existing row with this code blocks the insert, including rows
                    // whose delete mark is set.
                    throw new FailedException("编号已存在");
                }

                entity.Create();
                this.Insert(entity);
            }
        }

        public string GetNameByCode(string code)
        {
            // Oracle's || joins the strings, so name "Sales" with code "D01" yields "Sales D01",
            // returned under the alias F_NAME.
            const string Sql = @"select F_NAME||' '||F_CODE F_NAME from T_SYS_DEPARTMENT where f_code=:f_code";

            return this.FirstOrDefault<string>(Sql, new OracleParameter(":f_code", code));
        }
    }
}
