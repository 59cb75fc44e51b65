/*
 * Overrides the base EF repository's update so that only selected properties are marked modified
 * and saved, while key and creation-audit columns are never written.
 */
namespace FrameworkBase.Repository
{
    using Newtouch.Infrastructure;
    using Newtouch.Infrastructure.EF;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RepositoryBase<TEntity> : Newtouch.Infrastructure.EF.RepositoryBase<TEntity>
    where TEntity : class, new()
    {
        public RepositoryBase(IDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// Returns the row count from SaveChanges. If dstnFieldNameList is non-empty it alone
        /// decides which properties are written and ignoreFieldNameList is not consulted; for
        /// example, dstnFieldNameList ["Value"] writes only Value.
        /// </summary>
        public override int Update(TEntity entity, IEnumerable<string> dstnFieldNameList = null, IEnumerable<string> ignoreFieldNameList = null, bool attach=true)
        {
            // Pass attach as false when the context already tracks this entity.
            if (attach)
                this.DbContext.Set<TEntity>().Attach(entity);

            foreach (var prop in entity.GetType().GetProperties())
            {
                // Id, subId and subId2 are treated as keys and are never marked modified.
                if (prop.Name != "Id" && prop.Name != "subId" && prop.Name != "subId2")
                {
                    // CreateUserId and CreateDate keep their stored values on every update.
                    if (prop.Name != "CreateUserId" && prop.Name != "CreateDate")
                    {
                        if (dstnFieldNameList != null && dstnFieldNameList.Count() > 0)
                        {
                            if (!dstnFieldNameList.Contains(prop.Name))
                                continue;
                        }
                        else
                        {
                            if (ignoreFieldNameList != null && ignoreFieldNameList.Count() > 0 && ignoreFieldNameList.Contains(prop.Name))
                                continue;
                        }
                    }
                    else continue;
                    // Only properties flagged here are included in the UPDATE statement.
                    DbContext.Entry(entity).Property(prop.Name).IsModified = true;
                }
            }
            return DbContext.SaveChanges();
        }

    }
}
