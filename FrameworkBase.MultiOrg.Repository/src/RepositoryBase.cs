/*
 * Overrides the base Update so that it marks each property modified one at a time and then saves.
 * The key, CreatorId, CreateDate and OrganizeId are never written, and ModifyDate and ModifyUserId
 * always are. Other properties are written if they appear in a non-empty include list; failing
 * that, unless they appear in a non-empty exclude list; otherwise all are written.
 */
using Newtouch.Infrastructure;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FrameworkBase.MultiOrg.Repository
{
    public class RepositoryBase<TEntity> : Newtouch.Infrastructure.EF.RepositoryBase<TEntity> where TEntity : class, new()
    {
        public RepositoryBase(IDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        public override int Update(TEntity entity, IEnumerable<string> dstnFieldNameList = null, IEnumerable<string> ignoreFieldNameList = null, bool attach = true)
        {
            // With attach false, the entity must already be tracked by Context.
            if (attach)
                Context.Set<TEntity>().Attach(entity);

            var properties = entity.GetType().GetProperties();
            foreach (var p in properties)
            {
                if (Context.Entry(entity).Property(p.Name).Metadata.IsKey() || p.Name == "CreatorId" || p.Name == "CreateDate" || p.Name == "OrganizeId")
                    continue;
                if (p.Name != "ModifyDate" && p.Name != "ModifyUserId")
                {
                    if ((dstnFieldNameList != null && dstnFieldNameList.Count() > 0))
                    {
                        if (!dstnFieldNameList.Contains(p.Name))
                            continue;
                    }
                    else if ((ignoreFieldNameList != null && ignoreFieldNameList.Count() > 0))
                    {
                        if (ignoreFieldNameList.Contains(p.Name))
                            continue;
                    }
                }

                Context.Entry(entity).Property(p.Name).IsModified = true;
            }

            // SaveChanges runs inside Update, so each call writes at once and returns the number
            // of rows affected.
            return Context.SaveChanges();
        }
    }
}
