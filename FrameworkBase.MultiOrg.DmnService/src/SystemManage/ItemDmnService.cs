/*
 * Reads item-detail rows from the SysItemsDetailV view and item-type rows from SysItemsV through
 * the base class's FindList. The two obsolete top-org methods and the org-only method all funnel
 * into GetItemsDetailListByOrgIdAndItemCode, which builds one parameterized query and appends each
 * optional filter only when its argument is supplied.
 */
using FrameworkBase.MultiOrg.DmnService;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.IRepository;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace FrameworkBase.MultiOrg.DmnService.SystemManage
{
    public sealed class ItemDmnService : DmnServiceBase, IItemDmnService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("新版本不区分TopOrgId，区分OrgId,instead by GetItemsDetailListByOrgId")]
        public IList<SysItemsDetailVEntity> GetItemsDetailListByTopOrg(string topOrgId, string zt = null)
        {
            // The top-org id is passed through unchanged as an org id.
            return GetItemsDetailListByOrgId(topOrgId, zt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("新版本不区分TopOrgId，区分OrgId,instead by GetItemsDetailListByOrgIdAndItemCode")]
        public IList<SysItemsDetailVEntity> GetItemsDetailListByTopOrgAndItemCode(string topOrgId, string code, string zt = null)
        {
            return GetItemsDetailListByOrgIdAndItemCode(topOrgId, code, zt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysItemsDetailVEntity> GetItemsDetailListByOrgId(string orgId, string zt = null)
        {
            return GetItemsDetailListByOrgIdAndItemCode(orgId, null, zt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysItemsDetailVEntity> GetItemsDetailListByOrgIdAndItemCode(string orgId, string code, string zt = null)
        {
            var sql = "select * from SysItemsDetailV where OrganizeId=@orgId";
            var pList = new List<SqlParameter> { new SqlParameter("@orgId", orgId) };
            // Only null skips the item-code filter; an empty string still adds ItemCode='' and so
            // matches just rows with an empty code.
            if (code != null)
            {
                sql += " and ItemCode=@code";
                pList.Add(new SqlParameter("@code", code));
            }
            // Unlike code, a null, empty or whitespace zt skips the status filter.
            if (!string.IsNullOrWhiteSpace(zt))
            {
                sql += " and zt=@zt";
                pList.Add(new SqlParameter("@zt", zt));
            }
            // For code "A" and zt null, the query ends "OrganizeId=@orgId and ItemCode=@code" and
            // carries two parameters.
            return FindList<SysItemsDetailVEntity>(sql, pList.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysItemsVEntity> GetValidItemTypeList()
        {
            // Has no org filter, so it returns rows from every organization whose zt equals '1'.
            return FindList<SysItemsVEntity>("select * from SysItemsV where zt='1'");
        }
    }
}
