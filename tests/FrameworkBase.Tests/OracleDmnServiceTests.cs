/*
 * Runs the domain services against a freshly composed database in each test. Svc hands a seed
 * script and two part types to Get from OracleTests, which builds the database, runs the script
 * and resolves the requested service interface from Composition. Assertions then compare the
 * service's results with rows read back through Q and with entries in the shared Log list.
 * Composition.Setting is a static call, so Module puts the setting it changes back to null once it
 * is done.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Oracle.DmnService;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using System;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class OracleDmnServiceTests : OracleTests
    {
        /// <summary>
        /// CheckLogin is handed this 32-character Md5 of the plain password, so the logins below
        /// pass Md5("123456") or Md5("pw") rather than the raw text.
        /// </summary>
        private static string Md5(string s) => Newtouch.Tools.Md5.md5(s, 32);

        /// <summary>
        /// Passes ItemDmnService and SysStaffRepo as the part types; Get appends SysConfigRepo,
        /// runs sql as the seed and resolves T.
        /// </summary>
        private T Svc<T>(string sql) where T : class => Get<T>(sql, typeof(ItemDmnService), typeof(FrameworkBase.Repository.SysStaffRepo));

        [Fact]
        public void Item()
        {
            // One SEX type with three data rows: F at SortCode 2, M at 1, and X at 0 but with
            // IsValid 0.
            var svc = Svc<IItemDmnService>("insert into SysItemsType (Id,Code,IsEnabled) values ('i','SEX',1); insert into SysItemsData (Id,ItemId,ParentId,Code,SortCode,IsValid) values ('a','i','p','F',2,1),('b','i','p','M',1,1),('c','i','p','X',0,0)");

            // X, the only row with IsValid 0, is left out although its SortCode is lowest; the
            // others come back by ascending SortCode, M (1) before F (2).
            Assert.Equal(new[] { "M", "F" }, svc.GetValidListByItemCode("SEX").Select(i => i.Code));
        }

        [Fact]
        public void Module()
        {
            // Root m1 (px 2) and its child m2 (px 1) are enabled menus, m3 has zt '0' and m4 has
            // Target 'MVC'. Role r has authorize rows with zt '1' for m1 and m3 and with zt '0'
            // for m2.
            var svc = Svc<ISysModuleDmnService>("insert into SysModule (Id,ParentId,Target,zt,px,IsAuthorize,DeleteMark) values ('m1',null,'menu','1',2,1,0),('m2','m1','menu','1',1,1,0),('m3',null,'menu','0',0,0,0),('m4',null,'MVC','1',0,0,0); insert into SysRoleAuthorize (Id,RoleId,ItemId,zt) values ('a','r','m1','1'),('b','r','m2','0'),('c','r','m3','1')");

            // Only m1 and m2 come back, ordered by px (m2 at 1, then m1 at 2) rather than parent
            // before child; m3 and m4 are left out.
            Assert.Equal(new[] { "m2", "m1" }, svc.GetMenuList(null, true).Select(m => m.Id));
            // For role r exactly one menu remains, and its IsAuthorize stays null while
            // IsBaseLoginUserAuthorize is unset.
            Assert.Null(svc.GetMenuList(new[] { "r" }).Single().IsAuthorize);
            Composition.Setting("IsBaseLoginUserAuthorize", "true");
            // With the setting at "true", the same menu reports IsAuthorize as true.
            Assert.True(svc.GetMenuList(new[] { "r" }).Single().IsAuthorize);
            // Clearing the static setting keeps its value from reaching later tests.
            Composition.Setting("IsBaseLoginUserAuthorize", null);
            // m1 still has m2 as a child and cannot be deleted; leaf m2 can, leaving 3 of the 4
            // rows, which Q returns as a long.
            Assert.Throws<FailedException>(() => svc.DeleteForm("m1"));
            svc.DeleteForm("m2");
            Assert.Equal(3L, Q("select count(*) from SysModule"));
        }

        [Fact]
        public void Role()
        {
            // Role r1 starts with one authorize row that has no ItemId and one user link.
            var svc = Svc<ISysRoleDmnService>("insert into SysRole (Id) values ('r1'); insert into SysRoleAuthorize (Id,RoleId) values ('a','r1'); insert into SysUserRole (Id,RoleId,IsDeleted,BasicData) values ('l','r1',0,0)");
            // The "r1" key edits r1 with the new code and modules m1 and m2; the null key on the
            // next call creates role r2 with m3.
            svc.SubmitForm(new SysRoleEntity { Code = "new" }, new[] { "m1", "m2" }, "r1");
            svc.SubmitForm(new SysRoleEntity { Code = "r2" }, new[] { "m3" }, null);

            // group_concat skips the seeded row's null ItemId, so the result is r1's new code
            // followed by its modules in ItemId order.
            Assert.Equal("newm1,m2", Q("select Code||group_concat(ItemId) from (select * from SysRole join SysRoleAuthorize on RoleId=SysRole.Id where RoleId='r1' order by ItemId)"));
            svc.DeleteForm("r1");
            // After deleting r1 only r2 is left in SysRole, m3 is the only ItemId left, and r1's
            // user link is gone, which gives the trailing 0.
            Assert.Equal("r2m30", Q("select Code||(select group_concat(ItemId) from SysRoleAuthorize)||(select count(*) from SysUserRole) from SysRole"));
        }

        [Fact]
        public void Staff_submit()
        {
            // Role r has Code 'R', the value put into the "test" setting below.
            var svc = Svc<ISysStaffDmnService>("insert into SysRole (Id,Code,zt) values ('r','R','1')");
            Composition.Setting("test", "R");
            // Only this call passes true; the join further down expects a SysUser with Account 007
            // linked both to this staff and to role r.
            svc.SubmitForm(new SysStaffEntity { gh = "007", Xm = "B" }, null, true);
            svc.SubmitForm(new SysStaffEntity { gh = "009" }, null, false);
            // A second new staff with gh 007 is rejected as a duplicate.
            Assert.Throws<FailedException>(() => svc.SubmitForm(new SysStaffEntity { gh = "007" }, null, false));
            var id = (string)Q("select Id from SysStaff where gh='007'");
            // Editing the 007 staff to gh 009, which another staff holds, is rejected as well;
            // editing it to the unused 008 succeeds.
            Assert.Throws<FailedException>(() => svc.SubmitForm(new SysStaffEntity { gh = "009" }, id, false));
            svc.SubmitForm(new SysStaffEntity { gh = "008", Xm = "J" }, id, false);

            // The account keeps its value 007 even after the staff's gh has changed to 008.
            Assert.Equal("r", Q($"select RoleId from SysUser u join SysUserStaff s on s.UserId=u.Id join SysUserRole r on r.UserId=u.Id where Account='007' and StaffId='{id}'"));
            // Sets zt to '1' on every SysUser before the login checks.
            Q("update SysUser set zt='1'");
            var users = Composition.Get<ISysUserDmnService>();
            // The user created for the staff accepts the hash of "123456" and rejects the hash of
            // "12345".
            Assert.Equal("007", users.CheckLogin("007", Md5("123456")).Account);
            Assert.Throws<FailedException>(() => users.CheckLogin("007", Md5("12345")));
            // The single log entry records the Xm change from B to J made by the edit.
            Assert.Contains("Xm:B->J", Log.Single());
        }

        [Fact]
        public void Staff_duties_and_page()
        {
            // s1 (supervisor s2) holds duties d1 and d2 through rows x1 and x2, plus position p;
            // s2 has a SysUserStaff row with IsOnlyLogin 1.
            var svc = Svc<ISysStaffDmnService>("insert into SysStaff (Id,gh,Xm,SupervisorId) values ('s1','001','Ann','s2'),('s2','002','Bob',null); insert into SysDuty (Id,Name) values ('d1','A'),('d2','B'),('d3','C'); insert into SysStaffDuty (Id,StaffId,DutyId) values ('x1','s1','d1'),('x2','s1','d2'); insert into Sys_Position values ('p','P'); insert into Sys_Staff_Position values ('s1','p'); insert into SysUserStaff (Id,StaffId,IsOnlyLogin) values ('l','s2',1)");
            // The empty id is ignored: d1 is dropped, d2 keeps its row x2, and d3 gets a new row.
            svc.UpdateStaffDuty("s1", new[] { "d2", "d3", "" });
            var page = new Pagination { page = 1, rows = 1, sort = "gh" };
            var ann = svc.GetPaginationStaffList(page, null).Single();

            // Row x2 prints its Id and the new row prints its DutyId; a leftover d1 row or a row
            // for the empty id would add entries to the result.
            Assert.Equal("x2,d3", Q("select group_concat(case when Id='x2' then Id else DutyId end) from (select * from SysStaffDuty where StaffId='s1' order by DutyId)"));
            // Sorted by gh with one row per page, page 1 holds Ann (001): position name P, duty
            // names B,C after the update, supervisor Bob, and records counting both staff.
            Assert.Equal("Ann P B,C Bob False 2", $"{ann.Xm} {ann.Zhwzmc} {ann.Zwmc} {ann.Supervisor_Name} {ann.IsAppConfig} {page.records}");
            // Keyword 002 finds Bob, the staff with the IsOnlyLogin link, and his IsAppConfig is
            // true.
            Assert.True(svc.GetPaginationStaffList(page, "002").Single().IsAppConfig);
        }

        [Fact]
        public void User_submit_and_login()
        {
            // The new user is expected to end up linked to this role, which the query below finds
            // through RoleId 'r'.
            var svc = Svc<ISysUserDmnService>("insert into SysRole (Id,Code,zt) values ('r','租户管理员','1')");
            // A null key creates user ann with password pw.
            svc.SubmitForm(new SysUserEntity { Account = "ann", zt = "1" }, new SysUserLogOnEntity { UserPassword = "pw" }, null);
            var id = (string)Q("select UserId from SysUserRole where RoleId='r'");
            // Key "x" refers to a different record, so reusing Account ann there fails; with ann's
            // own id the edit succeeds and logs UserName going from empty to Ann.
            Assert.Throws<FailedException>(() => svc.SubmitForm(new SysUserEntity { Account = "ann" }, null, "x"));
            svc.SubmitForm(new SysUserEntity { Account = "ann", UserName = "Ann" }, null, id);

            Assert.Contains("UserName:->Ann", Log.Single());
            Assert.Equal(id, svc.CheckLogin("ann", Md5("pw")).Id);
            // Seeds one failed web login for ann, with Result 0 and stamped with the current local
            // time.
            const string Fail = "insert into SysLog (Id,Type,Account,CreateTime,Result) values (random(),'web','ann',datetime('now','localtime'),0)";
            Q(Fail);
            // After one seeded failure, a wrong password fails without the lock marker in the
            // message; after a second seeded failure, the message carries it.
            Assert.DoesNotContain("锁定", Assert.Throws<FailedException>(() => svc.CheckLogin("ann", "bad")).Message);
            Q(Fail);
            Assert.Contains("锁定", Assert.Throws<FailedException>(() => svc.CheckLogin("ann", "bad")).Message);
            // Once the account is locked, even the right password is refused with the marker, and
            // SysUserLogOn.DeleteMark is left at 1.
            Assert.Contains("锁定", Assert.Throws<FailedException>(() => svc.CheckLogin("ann", Md5("pw"))).Message);
            Assert.Equal(1L, Q("select DeleteMark from SysUserLogOn"));
        }

        [Fact]
        public void User_lists_and_paging()
        {
            // u1 (ann, SfZj 1) links to staff s1 and s2, which differ in Rycbcsbz ('N' and 'Y');
            // u2 (bob, SfZj 0) links to none; both users belong to org o.
            var svc = Svc<ISysUserDmnService>("insert into SysUser (Id,Account,OrganizeId,SfZj) values ('u1','ann','o',1),('u2','bob','o',0); insert into sys_org values ('o','Org'); insert into SysStaff (Id,Xm,Rycbcsbz,Zt) values ('s1','Sue','N','1'),('s2','Tom','Y','1'); insert into SysUserStaff (Id,UserId,StaffId) values ('a','u1','s1'),('b','u1','s2')");
            // Sorted by Account descending, bob comes first and ann second, so page 2 of size 1
            // holds ann.
            var page = new Pagination { page = 2, rows = 1, sort = "Account desc" };
            var ann = svc.GetPagintionList(page).Single();

            // OrgFullName comes from sys_org, IsSfZj is true from SfZj 1, and records counts both
            // users.
            Assert.Equal("ann Org True 2", $"{ann.Account} {ann.OrgFullName} {ann.IsSfZj} {page.records}");
            Assert.Equal("bob", svc.GetPagintionList(new Pagination { page = 1, rows = 9, sort = "Account" }, "bo").Single().Account);
            // Only s1 comes back, although u1 links to both s1 and s2.
            Assert.Equal("s1", svc.GetStaffListByUserId("u1").Single().Id);
            // Three entries are expected, one of them with a null StaffName, which Order puts
            // first.
            Assert.Equal(new[] { null, "Sue", "Tom" }, svc.GetSatffVOList().Select(v => v.StaffName).Order());
            // A default Pagination fails with exactly Exception, and a sort containing ';' fails
            // with ArgumentException.
            Assert.Throws<Exception>(() => svc.GetPagintionList(new Pagination()));
            Assert.Throws<ArgumentException>(() => svc.GetPagintionList(new Pagination { sort = "Account;" }));
            // Two log entries are expected after the two failing calls.
            Assert.Equal(2, Log.Count);
        }

        [Fact]
        public void UserRole()
        {
            // Roles A, B and D are live and C has DeleteMark 1; user u links to A, to the deleted
            // role C, and to D through a link with IsDeleted 1.
            var svc = Svc<IUserRoleAuthDmnService>("insert into SysRole (Id,DeleteMark) values ('A',0),('B',0),('C',1),('D',0); insert into SysUserRole (Id,UserId,RoleId,IsDeleted,BasicData) values ('la','u','A',0,0),('lc','u','C',0,0),('ld','u','D',1,0)");

            // Only A counts, because C's role and D's link are both marked deleted.
            Assert.Equal("A", svc.GetUserRoleList("u").Single().Id);
            // The repeated B and the empty id are dropped.
            svc.UpdateUserRole("u", new[] { "A", "B", "", "B", "D" });
            Assert.Equal(new[] { "A", "B", "D" }, svc.GetUserRoleList("u").Select(r => r.Id).Order());
            // Row la is kept for A, there is exactly one row each for B and D, and none remains
            // for C.
            Assert.Equal("la,B,D", Q("select group_concat(case when Id='la' then Id else RoleId end) from (select * from SysUserRole where UserId='u' order by RoleId)"));
        }
    }
}
