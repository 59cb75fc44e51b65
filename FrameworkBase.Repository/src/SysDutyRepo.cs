/*
 * Reads and saves duty records in the SysDuty table. GetList and GetValidList build raw SQL that
 * skips soft-deleted rows and can filter by name, while SubmitForm either updates an existing
 * record or inserts a new one. keyValue picks the path, and both paths reject a Code that another
 * record already uses.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBase.Domain.IRepository;
using System.Data.Common;
using System.Data.SqlClient;

namespace FrameworkBase.Repository
{
    /// <summary>
    /// 职务管理.
    /// </summary>
    public sealed class SysDutyRepo : RepositoryBase<SysDutyEntity>, ISysDutyRepo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SysDutyRepo" /> class.
        /// </summary>
        /// <param name="databaseFactory">The database factory.</param>
        public SysDutyRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取数据列表(查询参数).
        /// </summary>
        /// <param name="keyword">关键字.</param>
        /// <returns>IList&lt;FrameworkBase.Domain.Entity.SysDutyEntity&gt;.</returns>
        public IList<SysDutyEntity> GetList(string keyword = null)
        {
            // IsDeleted = 0 in the base query keeps soft-deleted rows out of every result. Any
            // keyword filter is appended after it.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@"
                             select 
                             Id,
                             Code, 
                             Name, 
                             Status, 
                             CreatorId, 
                             CreateDate, 
                             ModifyId,
                             ModifyDate, 
                             DeleteId, 
                             DeleteDate, 
                             IsDeleted 
                             from [dbo].[SysDuty] where IsDeleted = 0 ");
            List<SqlParameter> parameter = new List<SqlParameter>();
            // The name filter is added only for a non-empty keyword. The keyword is wrapped in %
            // for a substring match and passed as the @Name parameter, so "经理" is sent as "%经理%".
            if (!keyword.IsEmpty())
            {
                strSql.Append(@" and Name like @Name ");
                parameter.Add(new SqlParameter("@Name", $"%{keyword}%"));
            }
            // With no keyword the parameter array is empty and the base query runs unchanged.
            return this.FindList<SysDutyEntity>(strSql.ToString(), parameter.ToArray());
        }

        #region 自定义

        /// <summary>
        /// 获取数据列表(查询参数).
        /// </summary>
        /// <param name="keyword">关键字.</param>
        /// <returns>IList&lt;FrameworkBase.Domain.Entity.SysDutyEntity&gt;.</returns>
        public IList<SysDutyEntity> GetValidList(string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            // Same query as GetList with one extra condition, status=1, so only enabled duties are
            // returned.
            strSql.Append(@"
                             select 
                             Id,
                             Code, 
                             Name, 
                             Status, 
                             CreatorId, 
                             CreateDate, 
                             ModifyId,
                             ModifyDate, 
                             DeleteId, 
                             DeleteDate, 
                             IsDeleted 
                             from [dbo].[SysDuty] where IsDeleted = 0 and status=1 ");//获取1启用的职务
            List<SqlParameter> parameter = new List<SqlParameter>();
            if (!keyword.IsEmpty())
            {
                strSql.Append(@" and Name like @Name ");
                parameter.Add(new SqlParameter("@Name", $"%{keyword}%"));
            }
            return this.FindList<SysDutyEntity>(strSql.ToString(), parameter.ToArray());
        }
        #endregion

        /// <summary>
        /// 保存数据.
        /// </summary>
        /// <param name="entity">实体对象.</param>
        /// <param name="keyValue">主键.</param>
        public void SubmitForm(SysDutyEntity entity, string keyValue)
        {
            // A non-empty keyValue selects the edit path; an empty one inserts a new record.
            if (!keyValue.IsEmpty())
            {
                //编辑
                if (IQueryable().Any(t => t.Code == entity.Code && t.Id != keyValue))//编码唯一性检查
                {
                    // The uniqueness check skips the record's own Id, so an edit that keeps the
                    // same Code passes.
                    throw new FailedException("编码已存在，请重新输入");
                }
                // Only Code, Name and Status come from the submitted entity. All other stored
                // fields are kept from the loaded record.
                SysDutyEntity cEntity = FindEntity(keyValue);
                cEntity.Code = entity.Code;
                cEntity.Name = entity.Name;
                cEntity.Status = entity.Status;
                cEntity.Modify(keyValue);
                this.Update(cEntity);
            }
            else
            {

                //新建，无主键
                if (IQueryable().Any(t=>t.Code==entity.Code))//编码唯一性检查
                {
                    // On create, any existing record with the same Code blocks the insert.
                    throw new FailedException("编码已存在，请重新输入");
                }
                entity.Create();
                this.Insert(entity);
            }
        }
    }
}
