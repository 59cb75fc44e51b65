/*
 * Reads and maintains configuration rows identified by Code. The lookup methods only consider rows
 * whose zt is "1". The integer and boolean getters build on GetValueByCode and convert its text.
 * SubmitForm rejects a duplicate Code before it updates or inserts.
 */
namespace FrameworkBase.Repository
{
    using Domain.IRepository;
    using System.Linq;
    using Domain.Entity;
    using Newtouch.Infrastructure;
    using FrameworkBase.Infrastructure;
    using System.Collections.Generic;
    using Newtouch.Core.Common;
    using Newtouch.Core.Common.Exceptions;
    using Newtouch.Tools;
    using System.Data;

    public sealed class SysConfigRepo : RepositoryBase<SysConfigEntity>, ISysConfigRepo
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="databaseFactory">数据库工厂对象</param>
        public SysConfigRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }
        /// <summary>
        /// 根据编码查询实体
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns>基础数据实体</returns>
        public SysConfigEntity GetByCode(string code)
        {
            return IQueryable().FirstOrDefault(p => p.Code == code && p.zt == "1");
        }

        /// <summary>
        /// 根据编码查询值
        /// </summary>
        /// <param name="code">配置项</param>
        /// <returns>配置值</returns>
        public string GetValueByCode(string code)
        {
            // Yields "" instead of null when no active row matches or its Value is null.
            return IQueryable().Where(p => p.Code == code && p.zt == "1").Select(p => p.Value).FirstOrDefault() ?? "";
        }

        public int GetIntValueByCode(string code, int defaultValue = 0)
        {
            var value = GetValueByCode(code);
            int result;
            if (value == null)
            {
                return defaultValue;
            }
            // Text that is empty or not an integer returns defaultValue; for example "42" gives 42
            // and "" gives defaultValue.
            if (int.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public bool? GetBoolValueByCode(string code, bool? defaultValue = default(bool?))
        {
            var value = GetValueByCode(code);
            // The first check is exact and case-sensitive, so "YES" falls through. bool.TryParse
            // then rejects it, and the method returns defaultValue. "0" behaves the same way.
            if (value == "1" || value == "yes")
            {
                return true;
            }
            if (!value.IsEmpty() && value.Trim().ToLower() == "no")
            {
                return false;
            }
            if (!value.IsEmpty() && value.Trim().ToLower() == "true")
            {
                return true;
            }
            bool result;
            if (value == null)
            {
                return defaultValue;
            }
            // This accepts forms such as "False" or " TRUE " that the earlier checks do not match.
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public IList<SysConfigEntity> GetList(string keyword)
        {
            // The keyword is wrapped in % signs, so a row matches when any of the five columns
            // contains it. A null keyword becomes "%%", which matches every non-null value.
            var sql = @"select * from SysConfig where zt=1 and (Id like  @keyword or Code like  @keyword or ConfigName like  @keyword or Value like  @keyword or Remark like @keyword)";
            var list = base.FindList<SysConfigEntity>(sql, new System.Data.SqlClient.SqlParameter("keyword", "%" + keyword + "%"));
            return list;
        }

        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="entity">表单实体对象</param>
        /// <param name="keyValue">主键值</param>
        public void SubmitForm(SysConfigEntity entity, string keyValue)
        {
            if (!keyValue.IsEmpty())
            {
                // This duplicate check ignores zt, so inactive rows with the same Code also block
                // the save. The row being edited is excluded by its Id.
                if (IQueryable().Any(p => p.Code == entity.Code && p.Id != keyValue))
                {
                    throw new FailedException("编码不能重复");
                }
                entity.Modify(keyValue);
                // No field lists are passed, so every property except the key and creation fields
                // is overwritten.
                Update(entity);
            }
            else
            {
                // On insert, any existing row with this Code is rejected, including inactive ones.
                if (IQueryable().Any(p => p.Code == entity.Code))
                {
                    throw new FailedException("编码不能重复");
                }
                entity.Create(true);
                Insert(entity);
            }
        }
    }
}
