/*
 * Serves as the domain service that reads data dictionary entries from the Oracle database through
 * the shared paging base class.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Infrastructure;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Data.Common;

namespace FrameworkBase.Oracle.DmnService
{
    public sealed class ItemDmnService : DmnServiceBase, IItemDmnService
    {
        #region 构造函数
        public ItemDmnService(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public IList<SysItemsDataEntity> GetValidListByItemCode(string code)
        {
            // Returns only enabled entries whose item is enabled and has the given code, ordered
            // by parent_id then sortcode, with the code bound as the :code parameter.
            string sql = "select * from sys_items_data where item_id  in (select item_id from sys_items where enabled='1' and  Item_code=:code) and enabled = '1'  order by parent_id,sortcode";
            return this.FindList<SysItemsDataEntity>(sql, new OracleParameter("code", code));
        }
        #endregion
    }
}
