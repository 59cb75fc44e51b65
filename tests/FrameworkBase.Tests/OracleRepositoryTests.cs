/*
 * Provides OracleTests, the base class for the Oracle tests, and the repository tests built on it.
 * Get clears Log, composes a database from the Oracle Schema.sql with the given part types plus
 * SysConfigRepo and with this object as the logger, runs the seed SQL and resolves T. Q runs
 * further SQL through the static _db. Because Log and _db are static, each test must call Get
 * before it uses Q or Log, and both always refer to the database composed last.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Oracle.Repository;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Core.Common.Interface;
using System;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    /// <summary>
    /// Implements ILogger by appending every message to Log, so tests can assert on what the code
    /// under test logged.
    /// </summary>
    public abstract class OracleTests : ILogger
    {
        /// <summary>
        /// Replaced with a new list on each Get.
        /// </summary>
        protected static System.Collections.Generic.List<string> Log;
        /// <summary>
        /// Database handle returned by ComposeWith and read by the static Q.
        /// </summary>
        private static string _db;

        /// <summary>
        /// The args are comma-separated and follow the message with no separator.
        /// </summary>
        public void Error(string message, params object[] args) { Log.Add(message + string.Join(",", args)); }
        /// <summary>
        /// Info writes to the same list as Error.
        /// </summary>
        public void Info(string message, params object[] args) { Error(message, args); }

        /// <summary>
        /// The default "select 1" lets a test that needs no seed rows still go through Get.
        /// </summary>
        protected T Get<T>(string sql = "select 1", params Type[] parts) where T : class
        {
            Log = new();
            // SysConfigRepo is appended to the parts every time, before composing.
            _db = Composition.ComposeWith("FrameworkBase.Oracle.Repository/Schema.sql", parts.Append(typeof(SysConfigRepo)).ToArray(), this);
            // The seed SQL runs before T is resolved.
            Q(sql);
            return Composition.Get<T>();
        }

        /// <summary>
        /// Returns whatever Execute yields, so counts arrive as long (for example 3L) and text
        /// arrives as string.
        /// </summary>
        protected static object Q(string sql) => Composition.Execute(_db, sql);
    }

    public class OracleRepositoryTests : OracleTests
    {
        [Fact]
        public void Config()
        {
            // Two area rows whose codes both start with A; they differ in their second and last
            // values.
            var repo = Get<ISysConfigRepo>("insert into t_area_base values ('AR1','Area','d','0',3),('AR2','X','d','0',2)");
            repo.SubmitForm(new SysConfigEntity { Code = "AN", Value = "7", zt = "1" }, null);
            repo.SubmitForm(new SysConfigEntity { Code = "AB", Value = "1", zt = "0" }, null);
            repo.SubmitForm(new SysConfigEntity { Code = "AO", Value = "1", zt = "1" }, null);

            // Code AN already exists, so another submit with that code fails.
            Assert.Throws<FailedException>(() => repo.SubmitForm(new SysConfigEntity { Code = "AN" }, null));
            Assert.Equal(7, repo.GetIntValueByCode("AN"));
            // AB has zt '0' and reads as null; AO, with Value "1", reads as true.
            Assert.Null(repo.GetBoolValueByCode("AB"));
            Assert.True(repo.GetBoolValueByCode("AO"));
            // The list mixes SysConfig codes with AR1 from t_area_base, while AR2 is left out.
            Assert.Equal(new[] { "AB", "AN", "AO", "AR1" }, repo.GetList("A").Select(c => c.Code).Order());
        }

        [Fact]
        public void Department()
        {
            var repo = Get<ISysDepartmentRepo>();
            // Only D1 is given F_DeleteMark false and F_EnabledMark true.
            repo.SubmitForm(new SysDepartmentEntity { Code = "D1", Name = "S", F_DeleteMark = false, F_EnabledMark = true }, null);
            repo.SubmitForm(new SysDepartmentEntity { Code = "D2", Name = "X" }, null);
            var id = repo.GetList().Single(d => d.Code == "D2").Id;
            // Editing D2's record renames it to D3 with the name Imaging.
            repo.SubmitForm(new SysDepartmentEntity { Code = "D3", Name = "Imaging" }, id);

            // Editing the same record to code D1, which is already used, fails.
            Assert.Throws<FailedException>(() => repo.SubmitForm(new SysDepartmentEntity { Code = "D1" }, id));
            // D1 alone is valid, because D3 was saved without the two marks.
            Assert.Equal("D1", repo.GetValidList().Single().Code);
            // The name comes back as Name, a space and then Code; D2 gives null once it has been
            // renamed.
            Assert.Equal("S D1", repo.GetNameByCode("D1"));
            Assert.Equal("Imaging D3", repo.GetNameByCode("D3"));
            Assert.Null(repo.GetNameByCode("D2"));
        }

        [Fact]
        public void Duty_and_update()
        {
            // Seed row u1 carries the CreatorId, CreateDate and code KX that Update must keep.
            var repo = Get<ISysDutyRepo>("insert into SysDuty (Id,Code,Status,EnabledMark,CreatorId,CreateDate,IsDeleted) values ('u1','KX',1,1,'me','2020-01-01',0)");
            repo.SubmitForm(new SysDutyEntity { Code = "KY", Status = 1 }, null);
            // Only Name is listed, so Code ZZ is not written.
            repo.Update(new SysDutyEntity { Id = "u1", Code = "ZZ", Name = "New" }, new[] { "Name" });

            // The creator, date and code are unchanged, and only Name has become New.
            Assert.Equal("me2020-01-01KXNew", Q("select CreatorId||CreateDate||Code||Name from SysDuty where Id='u1'"));
            Assert.Equal(2, repo.GetList("K").Count);
            // KX was seeded with EnabledMark 1 and IsDeleted 0; KY was submitted with only Status
            // 1 and is not valid.
            Assert.Equal("KX", repo.GetValidList("K").Single().Code);
        }

        [Fact]
        public void Items()
        {
            var data = Get<ISysItemsDataRepo>();
            // Code M is reused under item i below, and that submit fails.
            data.SubmitForm(new SysItemsDataEntity { ItemId = "i", Code = "M" }, null);
            data.SubmitForm(new SysItemsDataEntity { ItemId = "i", Code = "F", Name = "Female" }, null);
            var types = Composition.Get<ISysItemsTypeRepo>();
            types.SubmitForm(new SysItemsTypeEntity { Code = "SEX", Type = 1, IsEnabled = true }, null);
            types.SubmitForm(new SysItemsTypeEntity { Code = "OLD", Type = 1 }, null);

            Assert.Throws<FailedException>(() => data.SubmitForm(new SysItemsDataEntity { ItemId = "i", Code = "M" }, null));
            Assert.Equal(2, data.GetList("i", null).Count);
            // Keyword "Fe" matches F through its Name, Female.
            Assert.Equal("F", data.GetList("i", "Fe").Single().Code);
            Assert.Equal(2, types.GetList().Count);
            // OLD was saved without IsEnabled; keyword E picks out only SEX.
            Assert.Equal("SEX", types.GetValidList("E").Single().Code);
        }

        [Fact]
        public void Logs()
        {
            var repo = Get<ISysLogRepo>();
            // Ann has logs at noon today and 10 and 50 days ago, and bob has one log today.
            foreach (var (account, days) in new[] { ("ann", 0), ("ann", -10), ("ann", -50), ("bob", 0) })
                repo.Insert(new SysLogEntity { Id = account + days, Account = account, Date = DateTime.Today.AddDays(days).AddHours(12) });
            // Fetches page 1 with one row for keyword ann and the given queryDate, checks that the
            // page holds one entry, and returns the total records.
            int Count(string date)
            {
                var page = new Pagination { page = 1, rows = 1 };
                Assert.Single(repo.GetPaginationList(page, "{keyword:'ann',queryDate:'" + date + "'}"));
                return page.records;
            }

            // today and withinOneWeek see only today's row, withinOneMonth adds the 10-day row,
            // withinThreeMonths adds the 50-day row, and an empty queryDate applies no date limit;
            // the keyword keeps bob out in every case.
            Assert.Equal(new[] { 1, 1, 2, 3, 3 }, new[] { "today", "withinOneWeek", "withinOneMonth", "withinThreeMonths", "" }.Select(Count));
        }

        [Fact]
        public void Modules()
        {
            var repo = Get<ISysModuleRepo>();
            // B alone gets the delete and enable marks, which makes it the single valid module
            // that the third call edits into C.
            repo.SubmitForm(new SysModuleEntity { F_Code = "B", F_SortCode = 2, F_DeleteMark = false, F_EnabledMark = true }, null);
            repo.SubmitForm(new SysModuleEntity { F_Code = "A", F_SortCode = 1 }, null);
            repo.SubmitForm(new SysModuleEntity { F_Code = "C", F_SortCode = 3 }, repo.GetValidList().Single().Id);

            // GetList orders by F_SortCode, so A (1) comes before C (3).
            Assert.Equal(new[] { "A", "C" }, repo.GetList().Select(m => m.F_Code));
        }

        [Fact]
        public void Roles_paged_and_failure_logged()
        {
            // r1 and x are live, r2 has F_EnabledMark 0, and r3 has F_DeleteMark 1.
            var repo = Get<ISysRoleRepo>("insert into SysRole (Id,F_EnCode,F_DeleteMark,F_EnabledMark) values ('1','r1',0,1),('2','r2',0,0),('3','r3',1,1),('4','x',0,1)");
            var page = new Pagination { page = 2, rows = 2, sord = "order by F_EnCode" };

            // Keyword r matches r1, r2 and r3, whether deleted, disabled or live, so records is 3
            // and page 2 of size 2 holds r3.
            Assert.Equal("r33", repo.GetPaginationList(page, "r").Single().F_EnCode + page.records);
            // GetValidList drops both the disabled r2 and the deleted r3.
            Assert.Equal(new[] { "r1", "x" }, repo.GetValidList().Select(r => r.F_EnCode));
            // A null page throws, and the one log entry carries the keyword wrapped as %r%.
            Assert.ThrowsAny<Exception>(() => repo.GetPaginationList(null, "r"));
            Assert.Contains("%r%", Log.Single());
            // A sord that orders by a function call is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => repo.GetPaginationList(new Pagination { page = 1, rows = 1, sord = "order by length(F_EnCode)" }, "r"));
        }

        [Fact]
        public void UserStaff()
        {
            var repo = Get<ISysUserStaffRepo>();
            // The second call replaces u1's set with s2 and s3, dropping the empty entry and the
            // repeated s3.
            repo.SubmitUserStaff("u1", "s1,s2");
            repo.SubmitUserStaff("u1", "s2,,s3,s3");
            repo.SubmitUserStaff("u2", "s4");

            // s2 belongs to u1, so u2 cannot take it, and u2 keeps s4 without gaining s5.
            Assert.Throws<FailedException>(() => repo.SubmitUserStaff("u2", "s5,s2"));
            Assert.Equal(new[] { "s2", "s3" }, repo.GetStaffIdListByUserId("u1").Order());
            Assert.Equal(new[] { "s4" }, repo.GetStaffIdListByUserId("u2"));
        }
    }
}
