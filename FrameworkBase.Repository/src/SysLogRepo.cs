/*
 * Builds a paged list of system log entries from a JSON query string. An account keyword filter
 * and a date-range category filter are each And-ed onto the predicate from ExtLinq.True. The
 * combined predicate and the pagination then go to the base repository's FindList.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using Newtonsoft.Json.Linq;
using System;
using Newtouch.Core.Common;
using System.Collections.Generic;
using System.Linq;
using Newtouch.Tools;
using System.Linq.Expressions;
using FrameworkBase.Infrastructure;

namespace FrameworkBase.Repository
{
    public sealed class SysLogRepo : RepositoryBase<SysLogEntity>, ISysLogRepo
    {
        public SysLogRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public List<SysLogEntity> GetPaginationList(Pagination pagination, string queryJson)
        {
            Expression<Func<SysLogEntity, bool>> expression = ExtLinq.True<SysLogEntity>();
            // queryJson must parse as a JSON object that has both keyword and category properties;
            // an empty string for either one skips that filter.
            JObject obj = JObject.Parse(queryJson);
            if (obj["keyword"].ToString() != "")
            {
                string keyword = obj["keyword"].ToString();
                expression = expression.And(t => t.Account.Contains(keyword));
            }
            if (obj["category"].ToString() != "")
            {
                string category = obj["category"].ToString();
                // The default window runs from today's midnight to the next midnight. Categories
                // 1, 2 and 3 move only the start back to 7 days, 1 month or 3 months before the
                // current time. Category 0, or any other value, keeps today.
                DateTime now = DateTime.Now.ToString("yyyy-MM-dd").ToDate();
                DateTime nowTime = DateTime.Now.ToString("yyyy-MM-dd").ToDate().AddDays(1.0);
                if (category == "0")
                {
                }
                else if (category == "1")
                {
                    now = DateTime.Now.AddDays(-7.0);
                }
                else if (category == "2")
                {
                    now = DateTime.Now.AddMonths(-1);
                }
                else if (category == "3")
                {
                    now = DateTime.Now.AddMonths(-3);
                }
                expression = (expression.And(t => t.Date >= now && t.Date <= nowTime));
            }
            return FindList(expression, pagination);
        }
    }
}
