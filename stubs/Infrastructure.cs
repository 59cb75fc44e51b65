// Stand-in for the framework's data infrastructure (Newtouch.Infrastructure): the database factory,
// the SQL helpers of EFDBBase, raw SQL through ADO.NET, and the resolver that composes the parts.
using Autofac;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Newtouch.Core.Common;
using Newtouch.Infrastructure.EF;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Newtouch.Infrastructure
{
    public interface IDatabaseFactory : IDisposable
    {
        DbContext Get();

        void BeginTransaction();
    }

    /// <summary>
    /// One context, and so one open connection, per factory, over the entity classes of one
    /// namespace.
    /// </summary>
    public abstract class DatabaseFactory : IDatabaseFactory
    {
        private readonly string _connectionString;
        private readonly Type[] _entityTypes;
        private EFDbContext _context;

        protected DatabaseFactory(string connectionString, Assembly entityAssembly, string entityNamespace)
        {
            _connectionString = connectionString;
            _entityTypes = entityAssembly.GetTypes().Where(t => t.Namespace == entityNamespace && t.GetCustomAttribute<TableAttribute>() != null).ToArray();
        }

        public DbContext Get()
        {
            if (_context == null)
            {
                _context = new EFDbContext(_connectionString, _entityTypes);
                _context.Database.OpenConnection();
            }
            return _context;
        }

        /// <summary>
        /// Begins the unit of work's transaction, which the context's next SaveChanges commits.
        /// </summary>
        public void BeginTransaction()
        {
            var context = (EFDbContext)Get();
            if (context.Database.CurrentTransaction == null) context.UnitOfWork = context.Database.BeginTransaction();
        }

        public void Dispose()
        {
            _context?.Dispose();
            _context = null;
        }
    }

    /// <summary>
    /// The Database property's type: EF Core's facade, and the home of the lower-case switch.
    /// </summary>
    public class Database : DatabaseFacade
    {
        public Database(DbContext context) : base(context)
        {
        }

        public static class EntityFrameworkExtensions
        {
            public static void ToLower(EFDBBase dbBase)
            {
                dbBase.SqlToLower = true;
            }
        }
    }

    public abstract class EFDBBase
    {
        protected IDatabaseFactory _databaseFactory;

        /// <summary>
        /// Oracle-style page of {0} ordered by {1}: rows {3} to {2}, both 1-based and inclusive.
        /// </summary>
        protected string SQLPagingBegin = "select * from (select t.*, rownum as pageRowNumber from (select * from ({0}) order by {1}) t) where pageRowNumber <= {2} and pageRowNumber >= {3}";

        protected string SQLPaging = "select count(1) from ({0})";

        protected EFDBBase()
        {
        }

        protected EFDBBase(IDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;
        }

        /// <summary>
        /// Turned on by Database.EntityFrameworkExtensions.ToLower; result columns are matched to
        /// properties ignoring case either way.
        /// </summary>
        public bool SqlToLower { get; internal set; }

        protected Database Database
        {
            get { return new Database(_databaseFactory.Get()); }
        }

        public List<T> FindList<T>(string sql, params DbParameter[] parameters)
        {
            return Database.SqlQuery<T>(sql, parameters);
        }

        public T FirstOrDefault<T>(string sql, params DbParameter[] parameters)
        {
            return FindList<T>(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// One page of the query ordered by pagination.sidx and sord, with pagination.records set
        /// from countSql or a count of the whole query.
        /// </summary>
        public virtual IList<T> QueryWithPage<T>(string sql, Pagination pagination, DbParameter[] parameters = null, bool countHighPerformance = true, string countSql = null)
        {
            var order = string.IsNullOrWhiteSpace(pagination.sidx) ? "" : " order by " + pagination.sidx + " " + pagination.sord;
            var page = $"select * from ({sql}) t{order} limit {pagination.rows} offset {(pagination.page - 1) * pagination.rows}";
            pagination.records = FirstOrDefault<int>(countSql ?? string.Format(SQLPaging, sql), parameters);
            return FindList<T>(page, parameters);
        }
    }

    public static class DatabaseFacadeExtensions
    {
        /// <summary>
        /// Runs SQL on the context's connection and transaction, binding parameters of any
        /// provider by name and value, and maps each row to T: columns to properties by name
        /// ignoring case, or the first column for a scalar T.
        /// </summary>
        public static List<T> SqlQuery<T>(this DatabaseFacade database, string sql, params object[] parameters)
        {
            database.OpenConnection();
            using (var command = database.GetDbConnection().CreateCommand())
            {
                command.CommandText = SqlDialect.ToSqlite(sql);
                command.Transaction = database.CurrentTransaction?.GetDbTransaction();
                foreach (DbParameter parameter in (parameters ?? new object[0]).OfType<DbParameter>())
                {
                    var copy = command.CreateParameter();
                    // Bound under the name as the SQL spells it: the hosts match names ignoring case.
                    var name = parameter.ParameterName.TrimStart('@', ':', '$');
                    var spelled = Regex.Match(command.CommandText, @"[@:$]" + Regex.Escape(name) + @"\b", RegexOptions.IgnoreCase);
                    copy.ParameterName = spelled.Success ? spelled.Value : parameter.ParameterName;
                    copy.Value = parameter.Value ?? DBNull.Value;
                    command.Parameters.Add(copy);
                }
                var list = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    var scalar = typeof(T).IsValueType || typeof(T) == typeof(string);
                    while (reader.Read())
                    {
                        if (scalar)
                        {
                            list.Add((T)ConvertValue(reader.GetValue(0), typeof(T)));
                            continue;
                        }
                        var item = Activator.CreateInstance<T>();
                        // Last to first, so that a name met twice takes its first column, as the hosts' readers do.
                        for (var i = reader.FieldCount - 1; i >= 0; i--)
                        {
                            var property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            if (property != null && property.CanWrite && !reader.IsDBNull(i))
                                property.SetValue(item, ConvertValue(reader.GetValue(i), property.PropertyType));
                        }
                        list.Add(item);
                    }
                }
                return list;
            }
        }

        private static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(DateTime)) return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (target == typeof(bool) && value is string text) return text == "1" || bool.Parse(text == "0" ? "false" : text);
            if (target.IsEnum) return Enum.ToObject(target, Convert.ToInt64(value));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// SQLite stands in for SQL Server and Oracle: only the host-only forms that the parts' SQL uses
    /// are rewritten.
    /// </summary>
    internal static class SqlDialect
    {
        public static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"'\s*\+|\+\s*'", m => m.Value.Replace("+", "||"));
            sql = Regex.Replace(sql, @"\brownum\b", "row_number() over ()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bnvl\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\blistagg\s*\(([^()]*)\)\s*within\s+group\s*\(\s*(order\s+by[^()]*)\)", "group_concat($1 $2)", RegexOptions.IgnoreCase);
            var top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success) sql = sql.Remove(top.Index + 6, top.Length - 6).Insert(top.Index + 6, " ") + " limit " + top.Groups[1].Value;
            return sql;
        }
    }

    /// <summary>
    /// The container of the composed parts: each class is registered as its interfaces, and the
    /// private interface-typed fields that a class never assigns are filled from it.
    /// </summary>
    public static class DependencyDefaultInstanceResolver
    {
        private static IContainer _container;

        public static void Compose(IEnumerable<Assembly> parts, params object[] instances)
        {
            var builder = new ContainerBuilder();
            foreach (var type in parts.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.IsSubclassOf(typeof(Delegate)) && t.GetInterfaces().Any()))
            {
                builder.RegisterType(type).AsImplementedInterfaces().OnActivated(e => Inject(e.Context, e.Instance));
            }
            foreach (var instance in instances)
            {
                builder.RegisterInstance(instance).AsImplementedInterfaces().ExternallyOwned();
            }
            _container = builder.Build();
        }

        public static T GetInstance<T>() where T : class
        {
            T instance = null;
            _container?.TryResolve(out instance);
            return instance;
        }

        private static void Inject(IComponentContext context, object instance)
        {
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsInterface && field.GetValue(instance) == null && context.TryResolve(field.FieldType, out var value))
                        field.SetValue(instance, value);
                }
            }
        }
    }
}
