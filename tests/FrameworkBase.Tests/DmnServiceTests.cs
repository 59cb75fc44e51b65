/*
 * Tests the domain services, resolved from the DmnService and Repository assemblies over a fresh
 * SQLite database that each test seeds. Asserts check both the returned values and, through
 * Composition.Execute, the rows the services write. The Logger double keeps the text of Info calls
 * so that a change log can be checked.
 */
using FrameworkBase.DmnService;
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IDomainServices;
using FrameworkBase.Infrastructure;
using FrameworkBase.Repository;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Core.Common.Interface;
using Newtouch.Infrastructure;
using Newtouch.Tools;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class DmnServiceTests
    {
        /// <summary>
        /// Keeps Info text only; Error is dropped.
        /// </summary>
        private class Logger : ILogger
        {
            public string Text = "";
            public void Error(string m, params object[] a) { }
            public void Info(string m, params object[] a) { Text += string.Format(m, a); }
        }

        /// <summary>
        /// Unlike Composition.Compose, this seeds rows before composing and registers the extra
        /// instances, such as the logger, beside the database factory.
        /// </summary>
        private static string Compose(string rows, params object[] instances)
        {
            var db = Composition.NewDatabase("FrameworkBase.Repository/Schema.sql");
            Composition.Execute(db, rows);
            DependencyDefaultInstanceResolver.Compose(new[] { typeof(SysUserDmnService).Assembly, typeof(SysUserRepo).Assembly }, instances.Append(new DefaultDatabaseFactory(db)).ToArray());
            return db;
        }

        [Fact]
        public void ItemDmnService_GetValidListByItemCode()
        {
            // Row 2 is deleted, row 3 invalid and row 4 of another code, so only row 1 remains.
            Compose("insert into SysItemsData (Id, ItemCode, DeleteMark, IsValid) values ('1','c',0,1),('2','c',1,1),('3','c',0,0),('4','d',0,1)");
            Assert.Equal("1", Composition.Get<IItemDmnService>().GetValidListByItemCode("c").Single().Id);
        }

        [Fact]
        public void SysModuleDmnService_GetMenuList_and_DeleteForm()
        {
            var db = Compose(@"insert into SysModule (Id, ParentId, ParentName, Target, zt, px, DeleteMark) values ('1',null,'p','menu','1',3,0),('2','1','p',null,'1',2,0),('3','1','p','MVC','1',1,0),('4',null,'p','menu','0',0,0);
                insert into SysRoleAuthorize (Id, RoleId, ItemId, zt) values ('a','r','1','1'),('b','r','3','1'),('c','x','2','1'),('d','r','2','0')");
            var service = Composition.Get<ISysModuleDmnService>();

            // Module 4 is inactive and module 3 has Target MVC, so only 2 (px 2) and 1 (px 3) are
            // left, in ascending px order.
            Assert.Equal(new[] { "2", "1" }, service.GetMenuList(null, true).Select(p => p.Id));
            Assert.Null(service.GetMenuList(null));
            // Module 1 is stored with ParentName 'p', yet the test expects null for a top-level
            // menu.
            Assert.Null(service.GetMenuList(new[] { "r" }).Single(p => p.Id == "1").ParentName);

            // Module 1 still has the children 2 and 3, so it can't be deleted; module 2 has none,
            // which leaves 3 of 4 rows. SQLite returns the count as a long.
            Assert.Throws<FailedException>(() => service.DeleteForm("1"));
            service.DeleteForm("2");
            Assert.Equal(3L, Composition.Execute(db, "select count(*) from SysModule"));
        }

        [Fact]
        public void SysUserDmnService_CheckLogin()
        {
            // Stored passwords are md5(md5("pw") + secret key), and CheckLogin gets md5("pw"). lk
            // is locked through Id = '3', in is inactive, al has two failures two minutes old and
            // bo has two from now.
            var db = Compose($@"insert into SysUser (Id, Account, zt) values ('1','al','1'),('2','in','0'),('3','lk','1'),('4','bo','1');
                insert into SysUserLogOn (Id, UserId, F_UserSecretkey, F_UserPassword, LockFlag, F_LastVisitTime) select Id, Id, 'k', '{Md5.md5(Md5.md5("pw", 32) + "k", 32)}', Id = '3', '2020-01-01' from SysUser;
                insert into SysLog (Id, Type, Account, CreateTime, Result) select column1, '用户登录', column2, datetime('now', 'localtime', column3), 0 from (values ('1','al','-2 minutes'),('2','al','-2 minutes'),('3','bo','0 days'),('4','bo','0 days'))");
            var service = Composition.Get<ISysUserDmnService>();

            // Unknown, inactive and locked accounts fail even with the right password.
            foreach (var a in new[] { "no", "in", "lk" }) Assert.Throws<FailedException>(() => service.CheckLogin(a, Md5.md5("pw", 32)));
            foreach (var a in new[] { "al", "bo" }) Assert.Throws<FailedException>(() => service.CheckLogin(a, "bad"));
            Assert.Equal("1", service.CheckLogin("al", Md5.md5("pw", 32)).Id);

            // After the bad attempts only bo is locked (ids 1, 2, 4 give 0, 0, 1); al's older
            // failures don't lock it.
            Assert.Equal("0,0,1", Composition.Execute(db, "select group_concat(LockFlag) from SysUserLogOn where Id <> '3'"));
            // Only al's row gets a new last visit. "11" is a logon count of 1 joined with 1 for a
            // previous visit still in 2020.
            Assert.Equal("11", Composition.Execute(db, "select F_LogOnCount || (F_PreviousVisitTime < '2021') from SysUserLogOn where F_LastVisitTime > '2021'"));
        }

        [Fact]
        public void SysUserDmnService_lists_and_SubmitForm()
        {
            var logger = new Logger();
            var db = Compose(@"insert into SysRole (Id, Code, zt) values ('r','DEF','1'); insert into SysUser (Id, Account, SfZj) values ('u1','bob',1),('u2','cat',0);
                insert into SysStaff (Id, Xm) values ('s1','Sam'),('s2','Sue'); insert into SysUserStaff (Id, UserId, StaffId) values ('l1','u1','s1')", logger);
            var service = Composition.Get<ISysUserDmnService>();

            Assert.Equal("s1", service.GetStaffListByUserId("u1").Single().Id);
            Assert.Equal(new[] { "Sam", "Sue" }, service.GetSatffVOList().Select(p => p.StaffName).OrderBy(p => p));
            var page = new Pagination { rows = 1, page = 2, sidx = "Account" };
            // Sorted by Account the users are bob and cat, so page 2 of one row is cat, out of 2
            // records.
            Assert.Equal("cat", service.GetPagintionList(page).Single().Account);
            Assert.Equal(2, page.records);
            // The keyword O is expected to match bob only.
            Assert.Equal(1, service.GetPagintionList(new Pagination { rows = 5, page = 1 }, "O").Single().SfZj);

            // DEF names role r; the setting is cleared afterwards so other tests see no default
            // role.
            Composition.Setting("NEW_USER_DEFAULT_ROLE", "DEF");
            service.SubmitForm(new SysUserEntity { Account = "ann", UserName = "Ann", zt = "1" }, new SysUserLogOnEntity { F_UserPassword = "pw" }, null);
            Composition.Setting("NEW_USER_DEFAULT_ROLE", null);
            var user = service.CheckLogin("ann", Md5.md5("pw", 32));
            // The new user is expected to get role r, not deleted and not basic data, and to log
            // in with the hashed password.
            Assert.Equal("r", Composition.Execute(db, $"select RoleId from SysUserRole where UserId='{user.Id}' and IsDeleted=0 and BasicData=0"));

            // Renaming to bob, an account that already exists, is refused.
            Assert.Throws<FailedException>(() => service.SubmitForm(new SysUserEntity { Account = "bob" }, null, user.Id));
            service.SubmitForm(new SysUserEntity { Account = "ann", UserName = "Anna" }, null, user.Id);
            Assert.Equal("Anna", Composition.Execute(db, "select UserName from SysUser where Account='ann'"));
            // The update logs each changed field as name:old->new.
            Assert.Contains("UserName:Ann->Anna", logger.Text);
        }
    }
}
