/*
 * Reads one organization's roles a page at a time, optionally narrowed by a keyword. The filter is
 * built as a combined LINQ predicate and passed, with the paging settings, to the inherited
 * FindList, and the rows it returns are then sorted by Sort in memory.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtouch.Tools;
using System.Data;
using System.Linq.Expressions;
using System.Data.Common;

namespace FrameworkBase.MultiOrg.Repository.SystemManage
{
    /// <summary>
    /// 角色表数据访问处理类
    /// </summary>
    public sealed class SysRoleRepo : RepositoryBase<SysRoleEntity>, ISysRoleRepo
    {
        #region 构造方法

        public SysRoleRepo(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory) { }

        #endregion
        #region 扩展方法

        /// <summary>
        /// 获取通过分页后的角色数据
        /// </summary>
        /// <param name="orgId">机构ID</param>
        /// <param name="pagination">分页条件</param>
        /// <param name="keyword">关键词</param>
        /// <returns></returns>
        public List<SysRoleEntity> GetPagintionList(string orgId, Pagination pagination, string keyword = null)
        {

            // The filter starts from ExtLinq.True, and each condition is joined to it with And.
            var expression = ExtLinq.True<SysRoleEntity>();
            // A null or empty keyword adds no text condition, so every role of the organization
            // qualifies.
            if (!string.IsNullOrEmpty(keyword))
            {
                expression = expression.And(t => t.Name.Contains(keyword) || t.Code.Contains(keyword));
            }
            expression = expression.And(t => t.OrganizeId == orgId);
            // OrderBy runs on the list FindList already returned, so it reorders only the rows of
            // that page.
            return base.FindList(expression, pagination).OrderBy(p => p.Sort).ToList();
        }
        #endregion
    }
}
