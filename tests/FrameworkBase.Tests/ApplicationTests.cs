/*
 * Tests the role-authorize application service, composed over a fresh SQLite database seeded with
 * three modules and three grants to role r1. The first two tests check which actions
 * ActionValidate accepts. The third test sets the static tenant configuration, request and
 * operator, then checks whether resolving the service succeeds; it resets them in finally so later
 * tests start clean.
 */
using FrameworkBase.Application.Implementation;
using FrameworkBase.Application.Interface;
using Newtouch.Common;
using Newtouch.Common.Operator;
using Newtouch.Core.Common.Exceptions;
using System;
using System.Web;
using Xunit;

namespace FrameworkBase.Tests
{
    public class ApplicationTests
    {
        private const string Schema = "FrameworkBase.Repository/Schema.sql";

        private static IRoleAuthorizeApp Compose()
        {
            var db = Composition.Compose(Schema, typeof(Repository.SysModuleRepo), typeof(RoleAuthorizeApp));
            // Only m1 is both an active module and actively granted to r1; m2 is granted but
            // inactive, and m3 is active but its grant a3 is inactive.
            Composition.Execute(db, "insert into SysModule (Id, zt, DeleteMark, AuthorizeUrl) values ('m1','1',0,'/Sys/User/Edit?id=1'), ('m2','0',0,'/Sys/User/Delete'), ('m3','1',0,'/Sys/Role/Edit');"
                + "insert into SysRoleAuthorize (Id, RoleId, ItemId, zt) values ('a1','r1','m1','1'), ('a2','r1','m2','1'), ('a3','r1','m3','0');");
            return Composition.Get<IRoleAuthorizeApp>();
        }

        [Fact]
        public void ActionValidate_allows_an_action_that_an_active_grant_names()
        {
            var app = Compose();
            // The stored URL is '/Sys/User/Edit?id=1', so a match is expected to ignore case and
            // the query string.
            Assert.True(app.ActionValidate(new[] { "r1" }, "/sys/user/edit"));
            // The module id is given as M1 against the stored m1; m3 fails because its grant is
            // inactive and its URL differs.
            Assert.True(app.ActionValidate(new[] { "r1" }, "M1", "/sys/user/edit"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "m3", "/sys/user/edit"));
        }

        [Fact]
        public void ActionValidate_denies_without_roles_or_an_active_grant_and_module_but_allows_Visit()
        {
            var app = Compose();
            // visit is expected to pass even with an empty role list.
            Assert.True(app.ActionValidate(new string[0], "visit"));
            Assert.False(app.ActionValidate(new string[0], "/sys/user/edit"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "/sys/user/delete"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "/sys/role/edit"));
        }

        [Fact]
        public void Construction_on_the_tenant_host_refuses_an_operator_without_organisation()
        {
            Composition.Compose(Schema, typeof(Repository.SysModuleRepo), typeof(RoleAuthorizeApp));
            // HostUrl differs from the request host only in case, and construction is still
            // refused.
            GlobalContext.SystemConfig = new SystemConfig { MultipleTenant = true, HostUrl = "Tenant.example" };
            HttpContext.Current = new HttpContext { Request = new HttpRequest { Url = new Uri("http://tenant.example/x") } };
            OperatorProvider.Current = new OperatorModel { UserId = "u1" };
            try
            {
                // Autofac wraps an exception thrown during activation, so the test unwraps it to
                // the innermost FailedException.
                var e = Assert.ThrowsAny<Exception>(() => Composition.Get<IRoleAuthorizeApp>());
                Assert.IsType<FailedException>(e.GetBaseException());
                OperatorProvider.Current.orgId = "o1";
                Assert.NotNull(Composition.Get<IRoleAuthorizeApp>());
                OperatorProvider.Current.orgId = null;
                // On another host, an operator without an organisation is accepted.
                HttpContext.Current.Request.Url = new Uri("http://other.example/x");
                Assert.NotNull(Composition.Get<IRoleAuthorizeApp>());
            }
            finally
            {
                GlobalContext.SystemConfig = new SystemConfig();
                HttpContext.Current = null;
                OperatorProvider.Current = null;
            }
        }
    }
}
