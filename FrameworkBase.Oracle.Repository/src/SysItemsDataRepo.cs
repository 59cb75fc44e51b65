/*
 * Reads and saves item-data rows. GetList builds parameterized Oracle SQL that filters by item id
 * and optionally prefix-matches code or name. SubmitForm updates the row named by keyValue when it
 * is given, or inserts otherwise. Both save paths first reject a code already used within the same
 * item by throwing FailedException.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FrameworkBase.Oracle.Repository
{
    public sealed class SysItemsDataRepo :
        RepositoryBase<SysItemsDataEntity>,
        ISysItemsDataRepo,
        IRepositoryBase<SysItemsDataEntity>
    {
        public SysItemsDataRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public IList<SysItemsDataEntity> GetList(string itemId, string keyword)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT * FROM Sys_ItemsData t where t.Itemid=:itemid ");
            List<OracleParameter> list = new List<OracleParameter>
            {
                new OracleParameter("itemid", itemId)
            };
            if (!string.IsNullOrEmpty(keyword))
            {
                // One keyword parameter serves both LIKE tests, so a row matches when either its
                // code or its name starts with the keyword.
                stringBuilder.Append(" AND (t.Code  like :keyword or t.Name like :keyword ) ");
                // The appended % gives a prefix match: keyword "AB" becomes "AB%", which matches
                // "AB12" but not "XAB".
                list.Add(new OracleParameter("keyword", $"{keyword}%"));
            }
            return FindList<SysItemsDataEntity>(stringBuilder.ToString(), list?.ToArray());
        }


        public void SubmitForm(SysItemsDataEntity entity, string keyValue)
        {
            if (!string.IsNullOrEmpty(keyValue))
            {

                // Excluding Id == keyValue lets the edited row keep its own code, while still
                // catching any sibling row with that code.
                if (IQueryable().Any(t => t.ItemId == entity.ItemId && t.Code == entity.Code && t.Id != keyValue))
                {
                    throw new FailedException("该编码已存在，请重新输入");
                }
                // Only these five fields are copied, so ItemId and other stored values keep their
                // loaded state.
                SysItemsDataEntity model = FindEntity(keyValue);
                model.Code = entity.Code;
                model.Name = entity.Name;
                model.Description = entity.Description;
                model.SimpleSpelling = entity.SimpleSpelling;
                model.SortCode = entity.SortCode;
                model.Modify(keyValue);
                Update(model);
            }
            else
            {
                // With no key, any existing row having this ItemId and Code blocks the insert.
                if (IQueryable().Any(t => t.ItemId == entity.ItemId && t.Code == entity.Code))
                {
                    throw new FailedException("该编码已存在，请重新输入");
                }
                entity.Create();
                Insert(entity);
            }
        }
    }
}
