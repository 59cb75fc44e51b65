/*
 * Reads and saves system settings kept as code/value rows with an active flag (zt), on top of the
 * generic repository base. The typed getters all go through GetValueByCode, so each sees only
 * active rows and gets "" for a missing setting; they then parse that string or fall back to the
 * caller's default. GetList runs raw Oracle SQL over settings and one kind of area row together,
 * and SubmitForm decides between insert and update by whether a key is given.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Oracle.ManagedDataAccess.Client;

namespace FrameworkBase.Oracle.Repository
{
    /// <summary>
    /// 系统参数仓储
    /// </summary>
    public sealed class SysConfigRepo : RepositoryBase<SysConfigEntity>, ISysConfigRepo
    {
        public SysConfigRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取类型为系统参数的数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public SysConfigEntity GetByCode(string code)
        {
            // Gives the first active row with this code, or null if there is none. Inactive rows
            // are skipped here but still block reuse of their code in SubmitForm.
            return IQueryable().FirstOrDefault(i => i.Code == code && i.zt == "1");
        }

        /// <summary>
        /// code获取数值
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetValueByCode(string code)
        {
            // Only active rows (zt "1") count. Never returns null: a missing setting or a null
            // value gives "".
            return IQueryable().Where(i => i.Code == code && i.zt == "1").Select(i => i.Value).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// code获取值
        /// </summary>
        /// <param name="code"></param>
        /// <param name="defaultValue">找不到时返回此值</param>
        /// <returns></returns>
        public int GetIntValueByCode(string code, int defaultValue = 0)
        {
            // "42" gives 42. A missing setting arrives as "", which int.TryParse rejects, so the
            // caller gets defaultValue, as it does for "abc".
            var strValue = GetValueByCode(code);
            if (strValue != null)
                return int.TryParse(strValue, out int result) ? result : defaultValue;
            return defaultValue;
        }

        /// <summary>
        /// code获取值
        /// </summary>
        /// <param name="code"></param>
        /// <param name="defaultValue">找不到时返回此值</param>
        /// <returns></returns>
        public bool? GetBoolValueByCode(string code, bool? defaultValue = null)
        {
            // Only the forms listed below count as true or false. For example, "0" or "yes" falls
            // through to bool.TryParse, fails, and gives defaultValue, while " False " gives false
            // through the trimmed check.
            var strValue = GetValueByCode(code);
            // Exact "true" or "1" is matched first. Trimmed, case-insensitive "true"/"false" follow, so "
            // TRUE " gives true.
            if (strValue == "true" || strValue == "1")
                return true;
            else if (!string.IsNullOrEmpty(strValue) && strValue.Trim().ToLower() == "false")
                return false;
            else if (!string.IsNullOrEmpty(strValue) && strValue.Trim().ToLower() == "true")
                return true;
            else
            {
                bool result;
                if (strValue != null)
                    return bool.TryParse(strValue, out result) ? result : defaultValue;
                return defaultValue;
            }
        }


        /// <summary>
        /// 获取系统配置列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public IList<SysConfigEntity> GetList(string keyword)
        {
            // Settings are joined with area rows of type 3, whose area code is shown as Code and
            // area name as Value. Columns are aliased to the entity's property names so FindList
            // can map them. Only Code is filtered, so inactive rows are listed too.
            var sql = $@"SELECT u.cid Code,u.carea_name Value,u.cdesc Description,u.zt ZT FROM (SELECT c1.cid cid,c1.carea_name carea_name,c1.cdesc cdesc,c1.zt zt FROM t_sys_config c1 UNION ALL SELECT carea_code cid,carea_name,cdesc,zt FROM t_area_base WHERE iarea_type = 3 ) u
WHERE u.cid LIKE :keyWord ESCAPE'/'";
            // The keyword is bound as a parameter and wrapped in % for a substring match. A null
            // keyword gives "%%", which matches every row with a non-null cid.
            return FindList<SysConfigEntity>(sql, new OracleParameter[] { new OracleParameter("keyWord", "%" + keyword + "%") });
        }

        /// <summary>
        /// 批量添加和修改保存信息
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="keyValue"></param>
        public void SubmitForm(SysConfigEntity entity, string keyValue)
        {
            // A non-empty keyValue is the Id of the row to update. A null or empty keyValue means
            // a new row is inserted.
            if (!string.IsNullOrEmpty(keyValue))
            {
                // The row being edited is left out, so saving it with its own code passes. Rows
                // with any zt still count.
                if (IQueryable().Any(i => i.Code == entity.Code && i.Id != keyValue))
                    throw new FailedException("编码已存在");
                entity.Modify(keyValue);
                base.Update(entity, null, null, true);
            }
            else
            {
                // Any row already using the code blocks the insert, whatever its zt.
                if (IQueryable().Any(i => i.Code == entity.Code))
                    throw new FailedException("编码已存在！");
                entity.Create();
                base.Insert(entity);
            }
        }
    }
}
