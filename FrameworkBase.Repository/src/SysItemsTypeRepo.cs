/*
 * Reads and saves rows of the SysItemsType table through the base repository. The two list methods
 * build raw SQL with an optional name filter passed as a parameter. The save method updates when a
 * key value is given and inserts otherwise. Before either write it throws FailedException if
 * another row already uses the same code.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
namespace FrameworkBase.Repository
{
    /// <summary>
    /// 描 述：后台代码项类型SysItemsType仓储接口实现
    /// </summary>
    public sealed class SysItemsTypeRepo : RepositoryBase<SysItemsTypeEntity>, ISysItemsTypeRepo, IRepositoryBase<SysItemsTypeEntity>
    {
        /// <summary>
        /// 构造函数，传入数据库连接工厂
        /// </summary>
        /// <param name="databaseFactory"></param>
        public SysItemsTypeRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        ///查询关键字的列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public List<SysItemsTypeEntity> GetList(string keyword = null)
        {
            var strSql = new StringBuilder();
            // The "WHERE 1=1" lets the optional keyword condition be appended with a leading "and"
            // whether or not a keyword is supplied.
            strSql.Append(" SELECT * FROM SysItemsType WHERE 1=1 ");
            var parameter = new List<SqlParameter>();
            if (!keyword.IsEmpty())
            {
                strSql.Append("  and ItemName like @keyword ");
                // The keyword is trimmed and wrapped in % so it matches anywhere in ItemName, e.g.
                // " abc " becomes "%abc%". It is sent as a parameter rather than spliced into the
                // SQL text.
                parameter.Add(new SqlParameter("@keyword", "%" + keyword.Trim() + "%"));
            }
            return FindList<SysItemsTypeEntity>(strSql.ToString(), parameter.ToArray());
        }
        /// <summary>
        ///有效的类型列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public List<SysItemsTypeEntity> GetValidList(string keyword = null)
        {
            var strSql = new StringBuilder();
            // Only rows with both Status and IsCheck equal to 1 are returned; a keyword narrows
            // them the same way as in GetList.
            strSql.Append(" SELECT * FROM SysItemsType WHERE Status=1 and IsCheck=1 ");
            var parameter = new List<SqlParameter>();
            if (!keyword.IsEmpty())
            {
                strSql.Append("  and ItemName like @keyword ");
                parameter.Add(new SqlParameter("@keyword", "%" + keyword.Trim() + "%"));
            }
            return FindList<SysItemsTypeEntity>(strSql.ToString(), parameter.ToArray());
        }

        /// <summary>
        /// 保存代码项类型表单（新增、修改）
        /// </summary>
        /// <param name="entity">代码类型实体</param>
        /// <param name="keyValue">主键值</param>
        /// <returns></returns>
        public void SubmitForm(SysItemsTypeEntity entity, string keyValue)
        {
            //有主键(修改)

            if (!keyValue.IsEmpty())
            {
                //判断字典类型编号是否已经存在
                var existF = this.IQueryable().Any(p => p.Code == entity.Code && p.Id != keyValue);
                // The check skips the row being edited, so re-saving a row with its own unchanged
                // code passes.
                if (existF) { throw new FailedException("编号已经存在"); }

                // Only these five fields are copied from the submitted entity; the loaded row's
                // other columns keep their stored values.
                var model = FindEntity(keyValue);
                model.Code = entity.Code;
                model.ItemName = entity.ItemName;
                model.IsCheck = entity.IsCheck;
                model.Status = entity.Status;
                model.EnabledMark = entity.EnabledMark;

                model.Modify(keyValue);
                this.Update(model, null, null, true);
            }
            //否则，视为新增对象
            else
            {
                // For a new row there is nothing to exclude, so any existing row with the same
                // code is a conflict.
                var existF = this.IQueryable().Any(p => p.Code == entity.Code);
                if (existF) { throw new FailedException("编号已经存在"); }

                // Create runs before Insert, so whatever it sets on the entity is written with the
                // new row.
                entity.Create();
                this.Insert(entity);
            }
        }
    }
}
