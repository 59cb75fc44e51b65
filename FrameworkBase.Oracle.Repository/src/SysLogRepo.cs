/*
 * Builds a LINQ filter over system log entries from a JSON query string and returns one page of
 * matches through the inherited FindList. Starting from an always-true predicate, each optional
 * condition is ANDed on: a keyword matches part of Account, and a named date window bounds Date.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysLogRepo : RepositoryBase<SysLogEntity>, ISysLogRepo
    {
        public SysLogRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public List<SysLogEntity> GetPaginationList(Pagination pagination, string queryJson)
        {
            System.Linq.Expressions.Expression<Func<SysLogEntity, bool>> expression = ExtLinq.True<SysLogEntity>();
            var queryParam = queryJson.ToJObject();
            if (!queryParam["keyword"].IsEmpty())
            {
                string keyword = queryParam["keyword"].ToString();
                expression = expression.And(t => t.Account.Contains(keyword));
            }
            if (!queryParam["queryDate"].IsEmpty())
            {
                string queryDate = queryParam["queryDate"].ToString();
                // Formatting as yyyy-MM-dd drops the time of day, so at 15:30 the window defaults
                // to today 00:00 through tomorrow 00:00; any unrecognized queryDate keeps this
                // one-day window.
                DateTime StartTime = DateTime.Now.ToString("yyyy-MM-dd").ToDate();
                DateTime EndTime = DateTime.Now.ToString("yyyy-MM-dd").ToDate().AddDays(1);
                if (queryDate == "withinOneWeek")
                {
                    // Counts back from the current moment, not from midnight, while EndTime stays
                    // tomorrow 00:00.
                    StartTime = DateTime.Now.AddDays(-7);
                }
                else if (queryDate == "withinOneMonth")
                {
                    StartTime = DateTime.Now.AddMonths(-1);
                }
                else if (queryDate == "withinThreeMonths")
                {
                    StartTime = DateTime.Now.AddMonths(-3);
                }
                expression = expression.And(t => t.Date >= StartTime);
                // Both bounds are inclusive, so an entry stamped exactly at tomorrow's midnight
                // still matches.
                expression = expression.And(t => t.Date <= EndTime);
            }
            return base.FindList(expression, pagination);
        }
    }
}
