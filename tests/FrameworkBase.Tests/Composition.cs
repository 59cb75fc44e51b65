using FrameworkBase.Infrastructure;
using Microsoft.Data.Sqlite;
using Newtouch.Infrastructure;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrameworkBase.Tests
{
    /// <summary>
    /// A fresh SQLite database from a part's Schema.sql, and the parts composed over it through the
    /// resolver as a program composes them.
    /// </summary>
    public static class Composition
    {
        public static string NewDatabase(string schema)
        {
            var connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            Execute(connectionString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, schema)));
            return connectionString;
        }

        public static T Get<T>() where T : class
        {
            return DependencyDefaultInstanceResolver.GetInstance<T>();
        }

        /// <summary>
        /// Fresh database from the schema, parts composed over one database factory (the MultiOrg
        /// one for the MultiOrg schema) and the given instances (e.g. a logger).
        /// </summary>
        public static string Compose(string schema, params Type[] parts)
        {
            return ComposeWith(schema, parts);
        }

        public static string ComposeWith(string schema, Type[] parts, params object[] instances)
        {
            var connectionString = NewDatabase(schema);
            IDatabaseFactory factory = schema.StartsWith("FrameworkBase.MultiOrg")
                ? new MultiOrg.Infrastructure.DefaultDatabaseFactory(connectionString)
                : new DefaultDatabaseFactory(connectionString);
            DependencyDefaultInstanceResolver.Compose(Array.ConvertAll(parts, t => t.Assembly), instances.Append(factory).ToArray());
            return connectionString;
        }

        /// <summary>
        /// Runs SQL on a new connection, outside the composed parts; gives the first column of the
        /// first row.
        /// </summary>
        public static object Execute(string connectionString, string sql)
        {
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Sets an appSettings value of the test host's configuration.
        /// </summary>
        public static void Setting(string key, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            if (value != null) config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
