/*
 * Reads SysConfig rows for one organisation, optionally narrowed by a keyword found in Code or
 * Name, or reads rows by Id. Both methods build parameterised SQL and pass it to the inherited
 * FindList.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices.SystemManage;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.DmnService;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace FrameworkBase.MultiOrg.DmnService.SystemManage
{
    /// <summary>
    /// Settings are listed by keyword and organisation or fetched by id. NoInlining keeps each call
    /// as a separate stack frame.
    /// </summary>
    public class SysConfigDmnService :DmnServiceBase, ISysConfigDmnService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysConfigEntity> GetAllConfigs(string keyword, string orgId)
        {
            var sql = "select * from SysConfig where OrganizeId=@orgId";
            var pList = new List<SqlParameter> { new SqlParameter("@orgId", orgId) };
            // A null, empty or whitespace-only keyword adds no filter, so every row for the
            // organisation is returned.
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                // The keyword is bound as a parameter and wrapped in % on the SQL side, so it
                // matches substrings: "db" matches Code "dbHost".
                sql += " and (Code like '%'+@keyword+'%' or Name like '%'+@keyword+'%')";
                pList.Add(new SqlParameter("@keyword", keyword));
            }
            return FindList<SysConfigEntity>(sql, pList.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<SysConfigEntity> GetConfigForm(string configId)
        {
            // Lookup by Id still yields a list, so callers take the element themselves.
            return FindList<SysConfigEntity>("select * from SysConfig where Id=@configId", new SqlParameter("@configId", configId));
        }
    }
}
