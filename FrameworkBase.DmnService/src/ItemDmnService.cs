/*
 * Reads the valid, undeleted dictionary entries for one item code with a raw SQL query through the
 * base class's database access.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Infrastructure;

namespace FrameworkBase.DmnService
{
    public sealed class ItemDmnService : DmnServiceBase, IItemDmnService
    {
        public ItemDmnService(IDefaultDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        public IList<SysItemsDataEntity> GetValidListByItemCode(string code)
        {
            const string sql = "select * from SysItemsData where DeleteMark=0 and IsValid=1 and ItemCode=@ItemCode";
            // The code is bound as a parameter rather than spliced into the SQL text.
            return FindList<SysItemsDataEntity>(sql, new SqlParameter("@ItemCode", code));
        }
    }
}
