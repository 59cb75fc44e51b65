// Stand-in for the framework's Entity Framework layer (Newtouch.Infrastructure.EF), built on EF Core
// over SQLite: the context, the entity base, the repository base and the explicit transaction.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Newtouch.Common.Operator;
using Newtouch.Core.Common;
using Newtouch.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Newtouch.Infrastructure.EF
{
    /// <summary>
    /// Maps every entity class of one namespace to its [Table] name; every public property is a
    /// column, the key is Id or the [Key] property, and a class with neither is keyless (a view).
    /// </summary>
    public class EFDbContext : DbContext
    {
        private readonly IEnumerable<Type> _entityTypes;

        public EFDbContext(string connectionString, IEnumerable<Type> entityTypes)
            : base(new DbContextOptionsBuilder().UseSqlite(connectionString).ReplaceService<Microsoft.EntityFrameworkCore.Infrastructure.IModelCacheKeyFactory, ModelCacheKeyFactory>().Options)
        {
            _entityTypes = entityTypes;
        }

        /// <summary>
        /// One model per set of entity classes, so that both databases' contexts live in one process.
        /// </summary>
        private sealed class ModelCacheKeyFactory : Microsoft.EntityFrameworkCore.Infrastructure.IModelCacheKeyFactory
        {
            public object Create(DbContext context, bool designTime)
            {
                return string.Join(",", ((EFDbContext)context)._entityTypes);
            }
        }

        /// <summary>
        /// The transaction that the factory began for a unit of work; the next save commits it.
        /// </summary>
        internal IDbContextTransaction UnitOfWork { get; set; }

        /// <summary>
        /// A save, whether it succeeds or fails, leaves no entity tracked for the next call.
        /// </summary>
        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            try
            {
                var count = base.SaveChanges(acceptAllChangesOnSuccess);
                if (UnitOfWork != null)
                {
                    UnitOfWork.Commit();
                    UnitOfWork.Dispose();
                    UnitOfWork = null;
                }
                return count;
            }
            finally
            {
                ChangeTracker.Clear();
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (var type in _entityTypes)
            {
                var builder = modelBuilder.Entity(type).ToTable(type.GetCustomAttribute<TableAttribute>().Name);
                var key = type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null) ?? type.GetProperty("Id");
                if (key == null) builder.HasNoKey(); else builder.HasKey(key.Name);
                foreach (var p in type.GetProperties()) builder.Property(p.Name).ValueGeneratedNever();
            }
        }
    }

    /// <summary>
    /// Base of the domain entities: Create and Modify stamp the key and the creation or change time
    /// and user under whichever conventional property names the entity has.
    /// </summary>
    public abstract class IEntity<TEntity> where TEntity : class
    {
        private static readonly string[] CreateTimeNames = { "CreateTime", "CreateDate", "F_CreatorTime", "F_CreateTime", "AddDate", "CreateOn" };
        private static readonly string[] CreatorNames = { "CreatorId", "CreateUser", "CreateUserId", "F_CreatorUserId", "F_CreatorId", "AddUser", "CreatorCode" };
        private static readonly string[] ModifyTimeNames = { "ModifyDate", "ModifyTime", "UpdateTime", "LastModifyTime", "F_LastModifyTime" };
        private static readonly string[] ModifierNames = { "ModifyId", "ModifyUserId", "UpdateUser", "LastModifierId", "F_LastModifyUserId", "F_LastModifierId", "ModifierCode" };

        public static string GetTableName()
        {
            return typeof(TEntity).GetCustomAttribute<TableAttribute>().Name;
        }

        /// <summary>
        /// The third argument is accepted as the framework's callers pass it; the stand-in has no
        /// use for it.
        /// </summary>
        public void Create(bool? newKey = true, string creator = null, bool? option = null)
        {
            var key = GetType().GetProperty("Id");
            if (newKey != false && key != null && key.PropertyType == typeof(string) && string.IsNullOrEmpty((string)key.GetValue(this)))
                key.SetValue(this, Guid.NewGuid().ToString());
            Stamp(CreateTimeNames, CreatorNames, creator);
        }

        public void Modify(string keyValue = null)
        {
            if (!string.IsNullOrEmpty(keyValue)) Set("Id", keyValue);
            Stamp(ModifyTimeNames, ModifierNames, null);
        }

        private void Stamp(string[] timeNames, string[] userNames, string user)
        {
            user = user ?? OperatorProvider.GetCurrent(false)?.UserCode;
            foreach (var name in timeNames) Set(name, DateTime.Now);
            if (user != null) foreach (var name in userNames) Set(name, user);
        }

        private void Set(string name, object value)
        {
            var p = GetType().GetProperty(name);
            if (p != null && p.CanWrite && (Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType) == value.GetType())
                p.SetValue(this, value);
        }
    }

    public interface IRepositoryBase<TEntity> where TEntity : class, new()
    {
        IQueryable<TEntity> IQueryable();
        IQueryable<TEntity> IQueryable(Expression<Func<TEntity, bool>> predicate);
        TEntity FindEntity(object keyValue);
        TEntity FindEntity(Expression<Func<TEntity, bool>> predicate);
        int Insert(TEntity entity);
        int Update(TEntity entity, IEnumerable<string> dstnFieldNameList = null, IEnumerable<string> ignoreFieldNameList = null, bool attach = true);
        int Update(TEntity entity, bool ignoreNullValue);
        int Delete(TEntity entity);
        int Delete(Expression<Func<TEntity, bool>> predicate);
        void DetacheEntity(TEntity entity);
    }

    public class RepositoryBase<TEntity> : EFDBBase, IRepositoryBase<TEntity> where TEntity : class, new()
    {
        public RepositoryBase(IDatabaseFactory databaseFactory) : base(databaseFactory)
        {
        }

        protected IDatabaseFactory DatabaseFactory { get { return _databaseFactory; } }

        protected DbContext DbContext { get { return _databaseFactory.Get(); } }

        protected DbContext Context { get { return _databaseFactory.Get(); } }

        public IQueryable<TEntity> IQueryable()
        {
            return DbContext.Set<TEntity>().AsNoTracking();
        }

        public IQueryable<TEntity> IQueryable(Expression<Func<TEntity, bool>> predicate)
        {
            return IQueryable().Where(predicate);
        }

        public TEntity FindEntity(object keyValue)
        {
            return DbContext.Set<TEntity>().Find(keyValue);
        }

        public TEntity FindEntity(Expression<Func<TEntity, bool>> predicate)
        {
            return DbContext.Set<TEntity>().FirstOrDefault(predicate);
        }

        public List<TEntity> FindList(Expression<Func<TEntity, bool>> predicate, Pagination pagination)
        {
            return EFDbTransaction.Page(IQueryable(predicate), pagination);
        }

        public int Insert(TEntity entity)
        {
            DbContext.Set<TEntity>().Add(entity);
            return DbContext.SaveChanges();
        }

        /// <summary>
        /// Writes the listed columns, or every column but the ignored ones, of an entity that may
        /// not be tracked yet.
        /// </summary>
        public virtual int Update(TEntity entity, IEnumerable<string> dstnFieldNameList = null, IEnumerable<string> ignoreFieldNameList = null, bool attach = true)
        {
            if (attach) DbContext.Set<TEntity>().Attach(entity);
            var entry = DbContext.Entry(entity);
            foreach (var p in entry.Properties.Where(p => !p.Metadata.IsKey()))
            {
                if (dstnFieldNameList != null && dstnFieldNameList.Any() ? dstnFieldNameList.Contains(p.Metadata.Name) : ignoreFieldNameList == null || !ignoreFieldNameList.Contains(p.Metadata.Name))
                    p.IsModified = true;
            }
            return DbContext.SaveChanges();
        }

        /// <summary>
        /// With ignoreNullValue, a property whose value is null is not written.
        /// </summary>
        public int Update(TEntity entity, bool ignoreNullValue)
        {
            return Update(entity, null, ignoreNullValue ? EFDbTransaction.NullProperties(entity) : null);
        }

        public int Delete(TEntity entity)
        {
            DbContext.Set<TEntity>().Remove(entity);
            return DbContext.SaveChanges();
        }

        public int Delete(Expression<Func<TEntity, bool>> predicate)
        {
            DbContext.Set<TEntity>().RemoveRange(DbContext.Set<TEntity>().Where(predicate).ToList());
            return DbContext.SaveChanges();
        }

        public void DetacheEntity(TEntity entity)
        {
            if (entity != null) DbContext.Entry(entity).State = EntityState.Detached;
        }
    }

    /// <summary>
    /// One database transaction over the factory's context: writes are saved at Commit, and a
    /// transaction disposed without a commit is rolled back and its pending changes dropped.
    /// </summary>
    public class EFDbTransaction : IDisposable
    {
        private readonly DbContext _context;
        private IDbContextTransaction _transaction;
        private bool _committed;

        public EFDbTransaction(IDatabaseFactory databaseFactory)
        {
            var context = (EFDbContext)databaseFactory.Get();
            _context = context;
            _transaction = context.Database.CurrentTransaction ?? context.Database.BeginTransaction();
            context.UnitOfWork = null;
        }

        public IQueryable<T> IQueryable<T>() where T : class
        {
            return _context.Set<T>();
        }

        public T FindEntity<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return _context.Set<T>().FirstOrDefault(predicate);
        }

        public void Insert<T>(T entity) where T : class
        {
            _context.Set<T>().Add(entity);
        }

        public void Update<T>(T entity, bool ignoreNullValue = false) where T : class
        {
            var entry = _context.Entry(entity);
            if (entry.State == EntityState.Detached) _context.Set<T>().Attach(entity);
            var ignored = ignoreNullValue ? NullProperties(entity) : new List<string>();
            foreach (var p in entry.Properties.Where(p => !p.Metadata.IsKey() && !ignored.Contains(p.Metadata.Name))) p.IsModified = true;
        }

        public void Delete<T>(T entity) where T : class
        {
            _context.Set<T>().Remove(entity);
        }

        public void Delete<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            _context.Set<T>().RemoveRange(_context.Set<T>().Where(predicate).ToList());
        }

        public int SaveChange()
        {
            return Commit();
        }

        public int Commit()
        {
            var count = _context.SaveChanges();
            _transaction.Commit();
            _transaction.Dispose();
            _committed = true;
            return count;
        }

        public void Dispose()
        {
            if (_committed) return;
            _transaction.Rollback();
            _transaction.Dispose();
            _context.ChangeTracker.Clear();
        }

        internal static List<string> NullProperties(object entity)
        {
            return entity.GetType().GetProperties().Where(p => p.GetValue(entity) == null).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// One page of a query, ordered by pagination.sidx and sord, with pagination.records set to
        /// the whole count.
        /// </summary>
        internal static List<T> Page<T>(IQueryable<T> query, Pagination pagination)
        {
            pagination.records = query.Count();
            if (!string.IsNullOrWhiteSpace(pagination.sidx))
            {
                var parameter = Expression.Parameter(typeof(T), "t");
                var property = Expression.Property(parameter, pagination.sidx.Trim());
                var desc = (pagination.sord ?? "").Trim().Equals("desc", StringComparison.OrdinalIgnoreCase);
                var call = Expression.Call(typeof(Queryable), desc ? "OrderByDescending" : "OrderBy", new[] { typeof(T), property.Type },
                    query.Expression, Expression.Quote(Expression.Lambda(property, parameter)));
                query = query.Provider.CreateQuery<T>(call);
            }
            return query.Skip((pagination.page - 1) * pagination.rows).Take(pagination.rows).ToList();
        }
    }
}
