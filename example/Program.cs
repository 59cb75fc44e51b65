/*
 * Creates a fresh SQLite database file in the temp folder from Schema.sql and composes the
 * repository, domain-service and application assemblies over it. It then saves a config value,
 * registers a user and checks that user's login, and runs two action checks with no roles,
 * printing each result.
 */
using FrameworkBase.Application.Interface;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Microsoft.Data.Sqlite;
using Newtouch.Infrastructure;
using Newtouch.Tools;
using System;
using System.IO;

// Makes a SQL Server stand-in database from FrameworkBase.Repository's schema, composes the SQL
// Server parts and calls a few of them on rows it creates.
var file = Path.Combine(Path.GetTempPath(), "security-example.db");
// Deleting first gives every run an empty database file; File.Delete does nothing when the file
// does not exist.
File.Delete(file);
var connectionString = "Data Source=" + file;
using (var connection = new SqliteConnection(connectionString))
{
    connection.Open();
    var command = connection.CreateCommand();
    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
    command.ExecuteNonQuery();
}
// Every GetInstance call below comes after this one, which is given the three assemblies and a
// factory over the new database.
DependencyDefaultInstanceResolver.Compose(new[]
{
    typeof(FrameworkBase.Repository.SysConfigRepo).Assembly,
    typeof(FrameworkBase.DmnService.SysUserDmnService).Assembly,
    typeof(FrameworkBase.Application.Implementation.RoleAuthorizeApp).Assembly,
}, new DefaultDatabaseFactory(connectionString));

var configRepo = DependencyDefaultInstanceResolver.GetInstance<ISysConfigRepo>();
configRepo.SubmitForm(new SysConfigEntity { Code = "PAGE_SIZE", Value = "20", zt = "1" }, null);
Console.WriteLine("GetIntValueByCode(PAGE_SIZE): " + configRepo.GetIntValueByCode("PAGE_SIZE", 10));

var userService = DependencyDefaultInstanceResolver.GetInstance<ISysUserDmnService>();
userService.SubmitForm(new SysUserEntity { Account = "alice", UserName = "Alice", zt = "1" }, new SysUserLogOnEntity { F_UserPassword = "secret" }, null);
// The password is handed to CheckLogin as its 32-character lowercase MD5 hex, not as plain text.
var user = userService.CheckLogin("alice", Md5.md5("secret", 32));
Console.WriteLine("CheckLogin(alice): " + user.UserName);

var roleAuthorizeApp = DependencyDefaultInstanceResolver.GetInstance<IRoleAuthorizeApp>();
Console.WriteLine("ActionValidate(no roles, /Sys/User/Edit): " + roleAuthorizeApp.ActionValidate(new string[0], "/Sys/User/Edit"));
Console.WriteLine("ActionValidate(no roles, Visit): " + roleAuthorizeApp.ActionValidate(new string[0], "Visit"));
