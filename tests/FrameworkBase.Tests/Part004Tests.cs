using FrameworkBase.MultiOrg.Application.Implementation;
using FrameworkBase.MultiOrg.Application.Interface;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Repository.SystemManage;
using Newtouch.Common.Operator;
using Xunit;

namespace FrameworkBase.Tests
{
    public class Part004Tests
    {
        private static IRoleAuthorizeApp Compose(string orgId)
        {
            var db = Composition.Compose("008_FrameworkBaseMultiOrgRepository/Schema.sql", typeof(SysModuleRepo), typeof(RoleAuthorizeApp));
            Composition.Execute(db, "insert into SysModule (ModuleId, OrganizeId, EnCode, zt) values ('m1',null,'Edit?type=1','true'), ('m2','o1','Audit','true'), ('m3','o2','Print','true'), ('m4',null,'Delete','false'), ('m5',null,'Export','true')");
            var repo = Composition.Get<ISysRoleAuthorizeRepo>();
            foreach (var m in new[] { "m1", "m2", "m3", "m4", "m5" })
                repo.Insert(new SysRoleAuthorizeEntity { Id = m, RoleId = "r1", ItemId = m, zt = m == "m5" ? "false" : "true" });
            OperatorProvider.Current = new OperatorModel { UserId = "u1", orgId = orgId };
            return Composition.Get<IRoleAuthorizeApp>();
        }

        [Fact]
        public void ActionValidate_allows_a_granted_module_code_of_the_users_organisation()
        {
            var app = Compose("o1");
            Assert.True(app.ActionValidate(new[] { "r1" }, "edit"));
            Assert.True(app.ActionValidate(new[] { "r1" }, "Audit"));
            Assert.True(app.ActionValidate(new[] { "r1" }, "M1", "edit"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "m2", "edit"));
        }

        [Fact]
        public void ActionValidate_denies_other_organisations_inactive_grants_and_modules_and_users_without_roles_or_organisation()
        {
            var app = Compose("o1");
            Assert.True(app.ActionValidate(null, "OperateHomePageAuthorization"));
            Assert.False(app.ActionValidate(new string[0], "edit"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "print"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "delete"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "export"));
            Assert.False(Compose(" ").ActionValidate(new[] { "r1" }, "edit"));
            OperatorProvider.Current = null;
        }
    }
}
