/*
 * Checks ActionValidate of the role authorisation app over a seeded module table and one role, r1,
 * saved through SubmitRole. Compose rebuilds the database, the grants and the current operator on
 * each call, so every assertion set starts from the same state and only the user's organisation
 * varies.
 */
using FrameworkBase.MultiOrg.Application.Implementation;
using FrameworkBase.MultiOrg.Application.Interface;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.DmnService;
using FrameworkBase.MultiOrg.Repository.SystemManage;
using Newtouch.Common.Operator;
using Xunit;

namespace FrameworkBase.Tests
{
    public class MultiOrgApplicationTests
    {
        /// <summary>
        /// Role r1 is saved through the MultiOrg UserRoleAuthDmnService's SubmitRole with grants on
        /// m1..m5; m4 is disabled, and so is the grant on m5.
        /// </summary>
        private static IRoleAuthorizeApp Compose(string orgId)
        {
            var db = Composition.Compose("FrameworkBase.MultiOrg.Repository/Schema.sql", typeof(SysModuleRepo), typeof(RoleAuthorizeApp), typeof(UserRoleAuthDmnService));
            Composition.Execute(db, "insert into SysModule (ModuleId, OrganizeId, EnCode, zt) values ('m1',null,'Edit?type=1','1'), ('m2','o1','Audit','1'), ('m3','o2','Print','1'), ('m4',null,'Delete','0'), ('m5',null,'Export','1')");
            Composition.Get<IUserRoleAuthDmnService>().SubmitRole(new SysRoleEntity { Id = "r1", OrganizeId = "o1" }, new[] { "m1", "m2", "m3", "m4", "m5" }, null);
            Composition.Execute(db, "update SysRoleAuthorize set zt = '0' where ItemId = 'm5'");
            // ActionValidate reads the operator set here, so it must be set before the app is
            // used; the second test puts it back to null at its end.
            OperatorProvider.Current = new OperatorModel { UserId = "u1", orgId = orgId };
            return Composition.Get<IRoleAuthorizeApp>();
        }

        [Fact]
        public void ActionValidate_allows_a_granted_module_code_of_the_users_organisation()
        {
            var app = Compose("o1");
            // "edit" matches m1's code "Edit?type=1", so case and the part from "?" on are
            // ignored. m1 has no organisation, yet it counts for o1.
            Assert.True(app.ActionValidate(new[] { "r1" }, "edit"));
            Assert.True(app.ActionValidate(new[] { "r1" }, "Audit"));
            // With a module id given, both the id (case aside) and the code must match; m2's code
            // is Audit, so "edit" is refused.
            Assert.True(app.ActionValidate(new[] { "r1" }, "M1", "edit"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "m2", "edit"));
        }

        [Fact]
        public void ActionValidate_denies_other_organisations_inactive_grants_and_modules_and_users_without_roles_or_organisation()
        {
            var app = Compose("o1");
            // This code passes even with null roles, while an empty role list refuses "edit".
            Assert.True(app.ActionValidate(null, "OperateHomePageAuthorization"));
            Assert.False(app.ActionValidate(new string[0], "edit"));
            // print is m3 of o2, delete is the disabled module m4, and export has its grant on m5
            // disabled. A blank organisation refuses even edit.
            Assert.False(app.ActionValidate(new[] { "r1" }, "print"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "delete"));
            Assert.False(app.ActionValidate(new[] { "r1" }, "export"));
            Assert.False(Compose(" ").ActionValidate(new[] { "r1" }, "edit"));
            OperatorProvider.Current = null;
        }
    }
}
