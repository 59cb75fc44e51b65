/*
 * Repository for the Sys_ItemsData dictionary rows. It lists the undeleted rows under one ItemId,
 * optionally filtered by keyword, and saves a row. Saving updates when keyValue is non-empty and
 * inserts otherwise. Both paths first throw FailedException if another row with the same ItemId
 * already has the entity's Code.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Linq.Expressions;

namespace FrameworkBase.Repository
{
    /// <summary>
    /// Description:字典内容表
    /// </summary>
    public sealed class SysItemsDataRepo : RepositoryBase<SysItemsDataEntity>, ISysItemsDataRepo
    {
        public SysItemsDataRepo(IDefaultDatabaseFactory databaseFactory)

           : base(databaseFactory)
        {

        }
        /// <summary>
        /// 获取子字典列表
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public IList<SysItemsDataEntity> GetList(string itemId, string keyword)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@" SELECT  *
                                FROM    dbo.Sys_ItemsData
                                WHERE   DeleteMark = 0 ");
            List<SqlParameter> para = new List<SqlParameter>();
            strSql.Append(@" AND ItemId = @ItemId");
            para.Add(new SqlParameter("@ItemId", itemId));
            // A blank or whitespace keyword adds no filter. Otherwise the keyword is wrapped in
            // wildcards, so "ab" becomes "%ab%" and matches anywhere in Code or FullName through
            // the single shared parameter.
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                strSql.Append(@" AND (Code LIKE @Keyword OR FullName LIKE @Keyword)");
                para.Add(new SqlParameter("@Keyword", $"%{ keyword}%"));
            }
            return base.FindList<SysItemsDataEntity>(strSql.ToString(), para == null ? null : para.ToArray());
        }
        /// <summary>
        /// 保存字典内容
        /// </summary>
        /// <param name="keyValue"></param>
        /// <param name="entity"></param>
        public void SubmitForm(SysItemsDataEntity entity, string keyValue)
        {
            if (!string.IsNullOrEmpty(keyValue))
            {
                // The Id != keyValue test leaves out the row being edited, so saving a row with
                // its own unchanged Code is not treated as a duplicate.
                if (IQueryable().Any((SysItemsDataEntity t) => t.ItemId == entity.ItemId && t.Code == entity.Code && t.Id != keyValue))
                {
                    throw new FailedException("字典编号重复");
                }

                // Only these five fields are copied from the incoming entity. ItemId and every
                // other column keep their stored values.
                var model = base.FindEntity(keyValue);
                model.SimpleSpelling = entity.SimpleSpelling;
                model.IsDefault = entity.IsDefault;
                model.Remark = entity.Remark;
                model.Code = entity.Code;
                model.FullName = entity.FullName;
                model.Modify(keyValue);
                this.Update(model);
                return;
            }
            // On insert there is no row to leave out, so any existing row with the same ItemId and
            // Code blocks the save.
            if (IQueryable().Any((SysItemsDataEntity t) => t.ItemId == entity.ItemId && t.Code == entity.Code))
            {
                throw new FailedException("字典编号重复");
            }

            entity.Create();
            base.Insert(entity);
        }
    }
}
