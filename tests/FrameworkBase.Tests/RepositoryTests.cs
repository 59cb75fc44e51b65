/*
 * Tests the repositories from FrameworkBase.Repository against a database built from that
 * project's Schema.sql. Each test composes a new database with SysConfigRepo as the part type and
 * optionally seeds rows through Compose. It then resolves repository interfaces from Composition
 * and checks both their results and the stored rows, read with Composition.Execute on the returned
 * handle. Unlike OracleTests, no logger is passed.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Repository;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Tools;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// Schema script used for every database these tests compose.
        /// </summary>
        private const string Schema = "FrameworkBase.Repository/Schema.sql";

        /// <summary>
        /// Composes a new database, runs the seed SQL on it, and returns its handle for later
        /// Execute calls.
        /// </summary>
        private static string Compose(string rows)
        {
            var db = Composition.Compose(Schema, typeof(SysConfigRepo));
            Composition.Execute(db, rows);
            return db;
        }

        [Fact]
        public void SysConfigRepo_SubmitForm_then_GetValueByCode()
        {
            var db = Composition.Compose(Schema, typeof(SysConfigRepo));
            var repo = Composition.Get<ISysConfigRepo>();

            // A null key inserts a new config row.
            repo.SubmitForm(new SysConfigEntity { Code = "PAGE_SIZE", Value = "20", zt = "1" }, null);

            Assert.Equal("20", repo.GetValueByCode("PAGE_SIZE"));
            // Exactly one PAGE_SIZE row exists, and Execute returns the count as a long.
            Assert.Equal(1L, Composition.Execute(db, "select count(*) from SysConfig where Code='PAGE_SIZE'"));
            var id = repo.GetByCode("PAGE_SIZE").Id;
            // Saving the same Code under its own Id twice does not trip the duplicate check, and
            // the last value, 30, is the one kept.
            repo.SubmitForm(new SysConfigEntity { Code = "PAGE_SIZE", Value = "25", zt = "1" }, id);
            repo.SubmitForm(new SysConfigEntity { Code = "PAGE_SIZE", Value = "30", zt = "1" }, id);
            Assert.Equal("30", repo.GetValueByCode("PAGE_SIZE"));
        }

        [Fact]
        public void SysConfigRepo_reads_and_saves()
        {
            // N holds "7", B holds " No " with spaces, T holds "TRUE", Y holds "yes", and X has zt
            // '0'; N and X have Remark 'r'.
            var db = Compose("insert into SysConfig (Id, Code, Value, Remark, zt) values ('1','N','7','r','1'),('2','B',' No ','','1'),('3','T','TRUE','','1'),('4','X','9','r','0'),('5','Y','yes','','1')");
            var repo = Composition.Get<ISysConfigRepo>();

            // X is disabled, so GetByCode gives null and GetValueByCode gives an empty string
            // rather than null.
            Assert.Null(repo.GetByCode("X"));
            Assert.Equal("", repo.GetValueByCode("X"));
            Assert.Equal(7, repo.GetIntValueByCode("N"));
            // " No " reads as false despite its spaces and case, "yes" and "TRUE" read as true,
            // and "7" reads as null.
            Assert.False(repo.GetBoolValueByCode("B"));
            Assert.True(repo.GetBoolValueByCode("Y") == true && repo.GetBoolValueByCode("T") == true);
            Assert.Null(repo.GetBoolValueByCode("N"));
            // Ids 1 and 3 come back; id 4, which has Remark 'r' and zt '0', is left out.
            Assert.Equal(new[] { "1", "3" }, repo.GetList("r").Select(p => p.Id).OrderBy(p => p));
            // The disabled code X still counts as taken.
            Assert.Throws<FailedException>(() => repo.SubmitForm(new SysConfigEntity { Code = "X" }, null));
            // Editing row 2 by its Id stores the raw Value "1".
            repo.SubmitForm(new SysConfigEntity { Code = "B", Value = "1", zt = "1" }, "2");
            Assert.Equal("1", Composition.Execute(db, "select Value from SysConfig where Id='2'"));
        }

        [Fact]
        public void Lookup_repos_list_valid_rows_and_save()
        {
            // Department 1 has Status 1 and department 2 has Status 0; duty C1 is seeded with
            // IsDeleted 1.
            var db = Compose("insert into SysDepartment (Id, Code, Name, Status, F_EnCode, F_Name) values ('1','D1','n',1,'E1','N1'),('2','D2','m',0,'E2','N2'); insert into SysDuty (Id, Code, Name, Status, IsDeleted) values ('1','C1','G',1,1)");
            var departments = Composition.Get<ISysDepartmentRepo>();
            var duties = Composition.Get<ISysDutyRepo>();
            var types = Composition.Get<ISysItemsTypeRepo>();
            var items = Composition.Get<ISysItemsDataRepo>();

            Assert.Equal(2, departments.GetList().Count);
            Assert.Equal("1", departments.GetValidList().Single().Id);
            // Lookup by F_EnCode E1 returns the F_Name N1.
            Assert.Equal("N1", departments.GetNameByCode("E1"));
            // Code D1 is in use, so a new record with that code fails.
            Assert.Throws<FailedException>(() => departments.SubmitForm(new SysDepartmentEntity { Code = "D1" }, null));
            // After the edit, Name stays 'n' while F_Name becomes N3.
            departments.SubmitForm(new SysDepartmentEntity { Code = "D1", Name = "x", F_Name = "N3" }, "1");
            Assert.Equal("nN3", Composition.Execute(db, "select Name || F_Name from SysDepartment where Id='1'"));

            duties.SubmitForm(new SysDutyEntity { Code = "C2", Name = "Doctor", Status = 1 }, null);
            duties.SubmitForm(new SysDutyEntity { Code = "C3", Name = "Nurse", Status = 0 }, null);
            // C1 is marked deleted yet still blocks reuse of its code.
            Assert.Throws<FailedException>(() => duties.SubmitForm(new SysDutyEntity { Code = "C1" }, null));
            // The keyword matches Nurse even at Status 0, while the valid list keeps only Doctor.
            Assert.Equal("Nurse", duties.GetList("urs").Single().Name);
            Assert.Equal("Doctor", duties.GetValidList().Single().Name);

            // T1 and T2 both have Status 1; only T1 sets IsCheck, and only T1 is valid below.
            types.SubmitForm(new SysItemsTypeEntity { Code = "T1", Status = 1, IsCheck = true }, null);
            types.SubmitForm(new SysItemsTypeEntity { Code = "T2", ItemName = "Kind", Status = 1 }, null);
            Assert.Throws<FailedException>(() => types.SubmitForm(new SysItemsTypeEntity { Code = "T1" }, null));
            // Keyword "ind" finds T2 through its ItemName, Kind.
            Assert.Equal("T2", types.GetList("ind").Single().Code);
            Assert.Equal("T1", types.GetValidList().Single().Code);

            // Code a may repeat across items I1 and I2, but not within I1.
            items.SubmitForm(new SysItemsDataEntity { ItemId = "I1", Code = "a" }, null);
            items.SubmitForm(new SysItemsDataEntity { ItemId = "I2", Code = "a" }, null);
            Assert.Throws<FailedException>(() => items.SubmitForm(new SysItemsDataEntity { ItemId = "I1", Code = "a" }, null));
            // Editing I1's row with ItemId I2 and Code b changes the code to b but keeps ItemId
            // I1.
            items.SubmitForm(new SysItemsDataEntity { ItemId = "I2", Code = "b" }, items.GetList("I1", "a").Single().Id);
            Assert.Equal("I1", Composition.Execute(db, "select ItemId from SysItemsData where Code='b'"));
        }

        [Fact]
        public void SysLogRepo_GetPaginationList()
        {
            // Ann has logs now and 3, 20 and 60 days ago, and bob has one 200 days ago, all built
            // from datetime offsets.
            Compose("insert into SysLog (Id, Account, Date) select column1, column2, datetime('now', 'localtime', column3) from (values ('1','ann','0 days'),('2','ann','-3 days'),('3','ann','-20 days'),('4','ann','-60 days'),('5','bob','-200 days'))");
            var repo = Composition.Get<ISysLogRepo>();

            // Categories 0 to 3 each admit one more of ann's rows (1 to 4 rows), while bob's
            // 200-day row stays outside all four.
            for (var category = 0; category < 4; category++)
                Assert.Equal(category + 1, repo.GetPaginationList(new Pagination { rows = 9, page = 1 }, "{keyword:'',category:'" + category + "'}").Count);
            var page = new Pagination { rows = 2, page = 2, sidx = "Id" };
            // Keyword "an" with no category matches ann's four rows; sorted by Id with two per
            // page, page 2 holds 3 and 4, and records is 4.
            Assert.Equal(new[] { "3", "4" }, repo.GetPaginationList(page, "{keyword:'an',category:''}").Select(p => p.Id));
            Assert.Equal(4, page.records);
        }

        [Fact]
        public void Module_role_staff_and_link_repos()
        {
            // s1 is live and s2 has Zt '0'; user 'old' holds role r; u links to s1 and v links to
            // s2; role 4 has DeleteMark 1.
            Compose(@"insert into SysStaff (Id, Zt) values ('s1','1'),('s2','0'); insert into SysStaffDuty (Id, StaffId, DutyId) values ('1','s1','d1');
                insert into SysUserRole (Id, UserId, RoleId, IsDeleted, BasicData) values ('1','old','r',0,0); insert into SysUserStaff (Id, UserId, StaffId) values ('1','u','s1'),('2','v','s2');
                insert into SysRole (Id, FullName, DeleteMark) values ('1','A',0),('2','Nurse',0),('3','C',0),('4','D',1)");
            var modules = Composition.Get<ISysModuleRepo>();
            var roles = Composition.Get<ISysRoleRepo>();
            var userRoles = Composition.Get<ISysUserRoleRepo>();
            var userStaff = Composition.Get<ISysUserStaffRepo>();

            modules.SubmitForm(new SysModuleEntity { FullName = "Menu", ParentId = "p" }, null);
            // The edit sets FullName to Menu2 but leaves ParentId p in place, and AddDate is
            // filled.
            modules.SubmitForm(new SysModuleEntity { FullName = "Menu2" }, modules.GetList().Single().Id);
            Assert.Equal("Menu2p", modules.GetValidList().Select(p => p.FullName + p.ParentId).Single());
            Assert.NotNull(modules.GetList().Single().AddDate);
            // Roles 1 to 3 are not deleted, so records is 3 and page 2 of size 2 holds role 3.
            var page = new Pagination { rows = 2, page = 2, sidx = "Id" };
            Assert.Equal("3", roles.GetPaginationList(page, null).Single().Id);
            Assert.Equal(3, page.records);
            // Keyword "urs" finds role 2, Nurse.
            Assert.Equal("2", roles.GetValidList("urs").Single().Id);

            Assert.Equal("s1", Composition.Get<ISysStaffRepo>().GetValidList().Single().Id);
            // An empty staff id yields null rather than an empty list.
            Assert.Null(Composition.Get<ISysStaffDutyRepo>().GetListByStaffId(""));
            Assert.Equal("d1", Composition.Get<ISysStaffDutyRepo>().GetListByStaffId("s1").Single().DutyId);

            // The repeated a is stored once, and user 'old' is no longer linked to r.
            userRoles.SubmitRoleUser("r", "a,b,a");
            Assert.Equal(new[] { "a", "b" }, userRoles.GetUserIdListByRoleId("r").OrderBy(p => p));
            Assert.Equal("r", userRoles.GetRoleIdListByUserId("a").Single());

            userStaff.SubmitUserStaff("u", "s1,s3");
            // s2 belongs to v, so this call fails and u keeps s1 and s3.
            Assert.Throws<FailedException>(() => userStaff.SubmitUserStaff("u", "s4,s2"));
            Assert.Equal(new[] { "s1", "s3" }, userStaff.GetStaffIdListByUserId("u").OrderBy(p => p));
        }

        [Fact]
        public void SysUserLogOnRepo_locks_and_revises()
        {
            // One logon row for user u, with secret key k and salt s.
            var db = Compose("insert into SysUserLogOn (Id, UserId, UserSecretkey, Salt) values ('1','u','k','s')");
            var repo = Composition.Get<ISysUserLogOnRepo>();

            repo.UpdateLockedStatus("u", true);
            repo.RevisePassword("new", "u");
            var key = (string)Composition.Execute(db, "select UserSecretkey from SysUserLogOn");
            // The stored password is the uppercase Md5 of the uppercase Md5 of the plain text
            // followed by the new secret key.
            Assert.Equal(Md5.md5(Md5.md5("new", 32).ToUpper() + key, 32).ToUpper(), Composition.Execute(db, "select UserPassword from SysUserLogOn"));
            // Locked is 1, Salt stays s, and the secret key no longer equals k, which gives the
            // trailing 0.
            Assert.Equal("1s0", Composition.Execute(db, "select Locked || Salt || (UserSecretkey = 'k') from SysUserLogOn"));
        }

        [Fact]
        public void RepositoryBase_Update_marks_listed_columns()
        {
            // Two identical duty rows, each with CreatorId u and CreateDate 2020.
            var db = Compose("insert into SysDuty (Id, Code, Name, CreatorId, CreateDate) values ('1','C','N','u','2020'),('2','C','N','u','2020')");
            var repo = Composition.Get<ISysDutyRepo>();

            // Row 1 lists Name in both arrays: only Name changes, so Code stays C and CreatorId u
            // is kept.
            repo.Update(new SysDutyEntity { Id = "1", Code = "X", Name = "Y" }, new[] { "Name" }, new[] { "Name" });
            // Row 2 passes an empty array and Code: Code stays C, Name becomes Y, CreatorId
            // becomes NULL (shown as empty through ifnull), and CreateDate stays.
            repo.Update(new SysDutyEntity { Id = "2", Code = "X", Name = "Y" }, new string[0], new[] { "Code" });
            Assert.Equal("CYu2020,CY2020", Composition.Execute(db, "select group_concat(Code || Name || ifnull(CreatorId, '') || CreateDate) from SysDuty"));
        }
    }
}
