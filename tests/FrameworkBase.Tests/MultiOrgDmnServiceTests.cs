/*
 * Exercises the MultiOrg domain services for users, staff, roles and modules against a fresh
 * database built from the repository schema for each test. Db composes that database and seeds it
 * with the given rows. The services are then resolved from Composition, and the results are
 * checked both through the service and by reading tables back with Composition.Execute. Salted
 * reproduces the stored password form, so the seeded rows and CheckLogin agree on what a right
 * password is.
 */
using FrameworkBase.MultiOrg.DmnService;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Repository.SystemManage;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class MultiOrgDmnServiceTests
    {
        private static string Db(string rows)
        {
            var db = Composition.Compose("FrameworkBase.MultiOrg.Repository/Schema.sql", typeof(SysUserDmnService), typeof(SysRoleRepo));
            Composition.Execute(db, rows);
            // The returned handle is what Composition.Execute takes to seed or read back rows.
            return db;
        }

        private static string Salted(string password, string salt)
        {
            // Stored form is the lowercased md5 of (lowercased md5 of the password + salt). For
            // "pw" and salt "s", the 32-character hex of "pw" is lowercased, "s" is appended, and
            // that string is hashed again. Callers of CheckLogin pass Md5.md5 of the plain
            // password, as pw below shows.
            return Md5.md5((Md5.md5(password, 32).ToLower() + salt).ToLower(), 32).ToLower();
        }

        [Fact]
        public void CheckLogin_takes_account_or_nickname_and_locks_after_the_failures_within_the_lock_time()
        {
            // A failure one minute old lies inside the lock time. It is written in the same text
            // form as the seeded "2000-01-01 00:00:00".
            var recent = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            // u1 has no failures, u2 has three failures long ago, u3 has three failures a minute
            // ago, and u4 has status "0". All four share password "pw" with salt "s".
            var db = Db("insert into SysUserV (Id, OrganizeId, Account, NickName, Name, zt) values ('u1','o1','a1','n1','Ann','1'), ('u2','o1','a2','n2','Bob','1'), ('u3','o1','a3','n3','Cy','1'), ('u4','o1','a4','n4','Di','0');"
                + $"insert into SysUserLogOn (UserId, UserPassword, UserSecretkey, ErrorTimes, LastErrorTime) values ('u1','{Salted("pw", "s")}','s',null,null), ('u2','{Salted("pw", "s")}','s',3,'2000-01-01 00:00:00'), ('u3','{Salted("pw", "s")}','s',3,'{recent}'), ('u4','{Salted("pw", "s")}','s',0,null)");
            var service = Composition.Get<ISysUserDmnService>();
            var pw = Md5.md5("pw", 32);

            Assert.Equal("u1", service.CheckLogin("a1", pw).Id);
            Assert.Equal("u1", service.CheckLogin("n1", pw).Id);
            Assert.Equal("u1", service.MsSso("a1", pw).Id);
            // An unknown account and the status-"0" user both fail with FailedException.
            Assert.Throws<FailedException>(() => service.CheckLogin("nobody", pw));
            Assert.Throws<FailedException>(() => service.CheckLogin("a4", pw));

            // Three failures lock the account, even against the right password.
            for (var i = 0; i < 3; i++)
            {
                // None of the first three wrong-password failures carries the lock text. The
                // fourth attempt is then refused as locked even though its password is right.
                Assert.DoesNotContain("锁定", Assert.Throws<FailedException>(() => service.CheckLogin("a1", Md5.md5("bad", 32))).Message);
            }
            Assert.Contains("锁定", Assert.Throws<FailedException>(() => service.CheckLogin("a1", pw)).Message);
            // The locked attempt does not add to the count, which stays at 3. Execute returns the
            // integer column as a long, hence 3L.
            Assert.Equal(3L, Composition.Execute(db, "select ErrorTimes from SysUserLogOn where UserId='u1'"));
            // u3 was seeded already locked, with three failures a minute ago.
            Assert.Contains("锁定", Assert.Throws<FailedException>(() => service.CheckLogin("a3", pw)).Message);

            // Failures older than the lock time no longer count.
            Assert.Equal("u2", service.CheckLogin("a2", pw).Id);
            // A successful login puts the failure counter back to 0.
            Assert.Equal(0L, Composition.Execute(db, "select ErrorTimes from SysUserLogOn where UserId='u2'"));
        }

        [Fact]
        public void RevisePassword_stores_a_new_salt_and_the_salted_password()
        {
            var db = Db("insert into SysUserV (Id, OrganizeId, Account, zt) values ('u1','o1','a1','1'), ('u2','o1','a2','1');"
                + $"insert into SysUserLogOn (UserId, UserPassword, UserSecretkey) values ('u1','{Salted("old", "s")}','s')");
            var service = Composition.Get<ISysUserDmnService>();

            // u2 has a user row but no SysUserLogOn row. Its later login with new2 shows that
            // RevisePassword creates the logon data as well as replacing it.
            service.RevisePassword("new", "u1");
            service.RevisePassword("new2", "u2");

            var salt = (string)Composition.Execute(db, "select UserSecretkey from SysUserLogOn where UserId='u1'");
            // Each revision writes a fresh salt, so the old salt "s" must be gone and the stored
            // hash must equal Salted with the new salt.
            Assert.NotEqual("s", salt);
            Assert.Equal(Salted("new", salt), Composition.Execute(db, "select UserPassword from SysUserLogOn where UserId='u1'"));
            Assert.Equal("u1", service.CheckLogin("a1", Md5.md5("new", 32)).Id);
            Assert.Equal("u2", service.CheckLogin("a2", Md5.md5("new2", 32)).Id);
        }

        [Fact]
        public void Staff_users_and_duties_are_read_for_the_organisation()
        {
            // Organisations form the chain p, c, g plus a separate root x. Staff s1 to s4 sit in
            // p, c, g and x in that order. Only s1 and s4 have user accounts, and those two share
            // an email.
            Db("insert into SysOrganizeV (Id, ParentId) values ('p',null), ('c','p'), ('g','c'), ('x',null);"
                + "insert into V_Sys_StaffInfo (OrganizeId, gh, Name, StaffId, Email, DepartmentCode) values ('p','001','Ann','s1','ann@h.org','D1'), ('c','002','Bob','s2',null,null), ('g','003','Cy','s3',null,null), ('x','004','Di','s4','ann@h.org',null);"
                + "insert into SysUserV (Id, OrganizeId, Account, Name, LanguageType, zt) values ('u1','p','a1','Ann','en','1'), ('u4','x','a4','Di',null,'1');"
                + "insert into SysUserStaff (UserId, StaffId) values ('u1','s1'), ('u4','s4');"
                + "insert into SysStaffDuty (StaffId, DutyCode, DutyName) values ('s1','doctor','Doctor'), ('s2','doctor','Doctor'), ('s2','nurse','Nurse'), ('s3','doctor','Doctor'), ('s4','doctor','Doctor');"
                + "insert into SysDepartmentV (BMDM, BMMC, orgId) values ('D1','Internal','p'), ('D2','Surgery','p')");
            var service = Composition.Get<ISysUserDmnService>();

            Assert.True(service.CheckStaffIsBelongDuty("s1", "doctor"));
            Assert.False(service.CheckStaffIsBelongDuty("s1", "nurse"));
            Assert.Equal("en", service.GetLanguageTypeByUserId("u1"));
            Assert.Equal("Ann", service.GetNameByAccount("a1", "p"));
            // Only staff of that exact organisation who have a user are listed: s1 for p. Bob is
            // in c and has no user, so the keyword search in p finds nothing.
            Assert.Equal(("u1", "s1", "Ann"), service.GetSatffVOListByOrg("p").Select(p => (p.UserId, p.StaffId, p.StaffName)).Single());
            Assert.Empty(service.GetSatffVOListByOrg("p", "Bob"));
            Assert.Equal("D1", service.GetSatffList("p", "An").Single().DepartmentCode);
            Assert.Equal("s1", service.GetStaffListByOrg("p").Single().StaffId);
            Assert.Equal("001", service.GetStaffListByUserId("u1").Single().gh);
            // Staff number 001 leads to department code D1 and so to the name Internal; D2 of the
            // same organisation is not listed.
            Assert.Equal("Internal", service.SelectUserDepartment("001", "p").Single().BMMC);
            // Ann's email also belongs to s4 of x. The organisation picks u1 in p, and in c, where
            // neither user lives, nothing is found.
            Assert.Equal("u1", service.MsSsoLogin("ann@h.org", "p").Id);
            Assert.Null(service.MsSsoLogin("ann@h.org", "c"));

            // An empty duty code gives every duty; two arguments take the second as keyword.
            Assert.Equal("Nurse", service.GetStaffByDutyCode("c", "nurse", null).Single().DutyName);
            Assert.Equal(2, service.GetStaffByDutyCode("c", "", null).Count);
            // In the two-argument form "nurse" is a keyword that matches no staff name, while "Bo"
            // matches Bob and gives both his duties.
            Assert.Empty(service.GetStaffByDutyCode("c", "nurse"));
            Assert.Equal(2, service.GetStaffByDutyCode("c", "Bo").Count);
            Assert.Equal(2, service.GetStaffDutyListByOrganizeId("c").Count);
            // Filtering c's duties by s1, who is in p, gives nothing.
            Assert.Empty(service.GetStaffDutyListByOrganizeId("c", "s1"));
            // Unlike the lists above, this one takes in descendants. From p it reaches s2 in c and
            // s3 in g, from c only s2 and s3, and s4 under the separate root x never appears.
            Assert.Equal(new[] { "s1", "s2", "s3" }, service.GetStaffIdListByDutyAndParentOrg("p", "doctor").OrderBy(p => p));
            Assert.Equal(new[] { "s2", "s3" }, service.GetStaffIdListByDutyAndParentOrg("c", "doctor").OrderBy(p => p));
        }

        [Fact]
        public void GetPagintionUserList_gives_a_page_of_the_organisations_users_and_their_count()
        {
            Db("insert into SysUserV (Id, OrganizeId, Account, Name) values ('u1','o1','a1','Ann'), ('u2','o1','a2','Bob'), ('u3','o1','b3','Cy'), ('u4','o2','a4','Di')");
            var service = Composition.Get<ISysUserDmnService>();
            // Sorted by Account the rows are a1, a2, b3. With two rows a page, page 2 holds only
            // b3, which is u3. records is set to the count before paging, 3, and u4 of o2 is not
            // counted.
            var pagination = new Pagination { rows = 2, page = 2, sidx = "Account", sord = "asc" };

            Assert.Equal("u3", service.GetPagintionUserList(pagination, "o1").Single().Id);
            Assert.Equal(3, pagination.records);
            pagination.page = 1;
            // Keyword "a" leaves u1 and u2, because neither b3 nor Cy contains it. They fill page
            // 1, and records drops to 2.
            Assert.Equal(new[] { "u1", "u2" }, service.GetPagintionUserList(pagination, "o1", "a").Select(p => p.Id));
            Assert.Equal(2, pagination.records);
        }

        [Fact]
        public void Roles_are_saved_with_their_permissions_and_deleted_with_their_rows()
        {
            // ur0 links another role and must survive DeleteRole.
            var db = Db("insert into SysUserRole (Id, UserId, RoleId) values ('ur0','u0','r0')");
            var service = Composition.Get<IUserRoleAuthDmnService>();
            string Rows(string sql) => Convert.ToString(Composition.Execute(db, sql));

            // A null key inserts a new role with a generated Id and grants m1 and m2.
            service.SubmitRole(new SysRoleEntity { OrganizeId = "o1", Name = "Nurse" }, new[] { "m1", "m2" }, null);
            var roleId = Rows("select Id from SysRole");
            // Setting CreatorId by hand lets the check below see that an update leaves it alone.
            Composition.Execute(db, "update SysRole set CreatorId='me'");
            // With the key given, Name changes while OrganizeId o1, CreatorId and CreateDate stay,
            // and the active grants become m3 alone.
            service.SubmitRole(new SysRoleEntity { Name = "Head nurse" }, new[] { "m3" }, roleId);
            Assert.Equal("Head nurse o1 me 1", Rows("select group_concat(Name||' '||OrganizeId||' '||CreatorId||' '||(CreateDate is not null)) from SysRole"));
            Assert.Equal("m3", Rows($"select group_concat(ItemId) from SysRoleAuthorize where RoleId='{roleId}' and zt='1'"));

            Composition.Execute(db, $"insert into SysUserRole (Id, UserId, RoleId) values ('ur1','u1','{roleId}')");
            service.DeleteRole(roleId);
            // The result reads as the role count, then the authorisation count, then the remaining
            // user-role Ids. The role, all its authorisation rows, active or not, and its user
            // links are gone, while ur0 stays.
            Assert.Equal("0|0|ur0", Rows("select (select count(1) from SysRole)||'|'||(select count(1) from SysRoleAuthorize)||'|'||(select group_concat(Id) from SysUserRole)"));
        }

        [Fact]
        public void Role_users_are_replaced_listed_and_assigned_per_organisation()
        {
            // u2 is linked to r1, r2 and rx of o2, and u9 holds r1.
            var db = Db("insert into SysRole (Id, OrganizeId) values ('r1','o1'), ('r2','o1'), ('r3','o1'), ('rx','o2');"
                + "insert into SysUserV (Id, Account) values ('u1','a1'), ('u2','a2');"
                + "insert into SysUserRole (Id, UserId, RoleId) values ('k1','u9','r1'), ('k2','u2','r1'), ('k3','u2','r2'), ('k4','u2','rx')");
            var service = Composition.Get<IUserRoleAuthDmnService>();

            // SubmitRoleUser replaces r1's users, so u9's link goes and u1 and u2 are linked. Read
            // back, First is the user id and Second the account.
            service.SubmitRoleUser("r1", new List<FirstSecond> { new FirstSecond { First = "u1" }, new FirstSecond { First = "u2" } });
            Assert.Equal(new[] { "u1:a1", "u2:a2" }, service.GetCurUserIdListByRoleId("r1").Select(p => p.First + ":" + p.Second).OrderBy(p => p));
            // Only roles of o1 are listed, so rx is left out.
            Assert.Equal(new[] { "r1", "r2" }, service.GetUserRoleList("u2", "o1").Select(p => p.Id).OrderBy(p => p));

            // r2's link is kept, r1's removed, r3's added; the other organisation's link stays.
            service.UpdateUserRole("u2", "o1", new[] { "r2", "r3", "", "r3" });
            // The blank entry is skipped and the doubled r3 gives one link. The new r3 link has a
            // generated Id, so the query prints only its RoleId. Kept links print Id:RoleId, which
            // shows k3 and k4 are the original rows.
            Assert.Equal("k3:r2,r3,k4:rx", Convert.ToString(Composition.Execute(db, "select group_concat(case when RoleId='r3' then RoleId else Id||':'||RoleId end) from (select * from SysUserRole where UserId='u2' order by RoleId)")));
        }

        [Fact]
        public void Menus_are_saved_listed_by_organisation_role_or_administrator_and_deleted_without_children()
        {
            // m2 is a child of m1, m3 is inactive and m4 belongs to o2. r1 has grants on m1 and
            // m4, and r2's grant on m2 is inactive.
            var db = Db("insert into SysModule (ModuleId, OrganizeId, zt, ParentId, SortCode) values ('m1','o1','1',null,2), ('m2','o1','1','m1',1), ('m3','o1','0',null,3), ('m4','o2','1',null,4);"
                + "insert into SysRoleAuthorize (Id, RoleId, ItemId, zt) values ('a1','r1','m1','1'), ('a2','r1','m4','1'), ('a3','r2','m2','0')");
            var service = Composition.Get<ISysModuleDmnService>();
            string[] Ids(IList<SysModuleEntity> list) => list.Select(p => p.ModuleId).ToArray();

            // A null key inserts with a generated ModuleId, and SortCode 0 puts the new module
            // first in the sorted lists.
            service.SubmitForm(new SysModuleEntity { OrganizeId = "o1", EnCode = "new", zt = "1", SortCode = 0 }, null);
            var id = Convert.ToString(Composition.Execute(db, "select ModuleId from SysModule where EnCode='new'"));
            service.SubmitForm(new SysModuleEntity { OrganizeId = "o1", EnCode = "edited", zt = "1", SortCode = 0 }, id);
            Assert.Equal("edited", Composition.Execute(db, $"select EnCode from SysModule where ModuleId='{id}'"));

            // By organisation the list is ordered by SortCode (0, 1, 2, 3) and includes the
            // inactive m3.
            Assert.Equal(new[] { id, "m2", "m1", "m3" }, Ids(service.GetMenuListByOrg("o1")));
            // The true flag gives o1's active modules, so m3 drops out.
            Assert.Equal(new[] { id, "m2", "m1" }, Ids(service.GetMenuList("o1", null, true)));
            // This form adds m4 of o2 to o1's active modules.
            Assert.Equal(new[] { id, "m2", "m1", "m4" }, Ids(service.GetMenuList("o1", null, false, true)));
            // By roles only m1 is left, because m4 belongs to o2 and r2's grant on m2 is inactive.
            Assert.Equal(new[] { "m1" }, Ids(service.GetMenuList("o1", new[] { "r1", "r2" })));
            // With no roles and no flags the result is null rather than an empty list.
            Assert.Null(service.GetMenuList("o1", null));

            // m1 still has the child m2, so deleting it fails. Once m2 is gone the delete
            // succeeds, and three of the five modules remain.
            Assert.Throws<FailedException>(() => service.DeleteModule("m1"));
            service.DeleteModule("m2");
            service.DeleteModule("m1");
            Assert.Equal(3L, Composition.Execute(db, "select count(1) from SysModule"));
        }
    }
}
