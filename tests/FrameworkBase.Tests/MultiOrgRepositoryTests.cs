/*
 * Checks the MultiOrg repositories directly against a schema-built database that Db creates and
 * seeds for each test. The seeds mostly hold rows of two organisations, so the lookups are shown
 * to stay within one organisation. Keyword and status arguments are checked for which columns they
 * match.
 */
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IRepository;
using FrameworkBase.MultiOrg.Repository.SystemManage;
using Newtouch.Core.Common;
using System;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class MultiOrgRepositoryTests
    {
        private static string Db(string rows)
        {
            var db = Composition.Compose("FrameworkBase.MultiOrg.Repository/Schema.sql", typeof(SysRoleRepo));
            Composition.Execute(db, rows);
            return db;
        }

        [Fact]
        public void Update_writes_listed_columns_never_key_creator_or_org_always_modifier()
        {
            var db = Db("insert into SysRole (Id, OrganizeId, Code, Name, Sort, CreatorId, CreateDate) values ('r1','o1','C1','N1',1,'u0','2020-01-01'), ('r2','o1','C2','N2',2,'u0','2020-01-01')");
            var repo = Composition.Get<ISysRoleRepo>();
            // Changed tries to alter every column, including key, organisation and creator, so the
            // row read back shows which ones Update actually wrote.
            SysRoleEntity Changed(string id) => new SysRoleEntity { Id = id, OrganizeId = "o9", Code = "X", Name = "Y", Sort = 9, CreatorId = "u9", CreateDate = DateTime.Now, ModifyDate = DateTime.Now, ModifyUserId = "u1" };

            // For r1 only Name becomes Y. For r2, with no column list, Name and Sort change but
            // Code stays C2. In both rows OrganizeId, CreatorId and CreateDate keep their seeded
            // values, and ModifyUserId becomes u1.
            repo.Update(Changed("r1"), new[] { "Name" }, new[] { "Name" });
            repo.Update(Changed("r2"), null, new[] { "Code" });

            string Row(string id) => (string)Composition.Execute(db, $"select Code||Name||Sort||OrganizeId||CreatorId||CreateDate||ModifyUserId from SysRole where Id='{id}'");
            Assert.Equal("C1Y1o1u02020-01-01u1", Row("r1"));
            Assert.Equal("C2Y9o1u02020-01-01u1", Row("r2"));

            Composition.Execute(db, "insert into SysModule (ModuleId, OrganizeId, EnCode, zt) values ('m1','o1','A','1')");
            // The module update writes EnCode and zt but keeps OrganizeId o1.
            Composition.Get<ISysModuleRepo>().Update(new SysModuleEntity { ModuleId = "m1", OrganizeId = "o9", EnCode = "B", zt = "0" });
            Assert.Equal("m1o1B0", Composition.Execute(db, "select ModuleId||OrganizeId||EnCode||zt from SysModule"));
        }

        [Fact]
        public void Departments_list_name_and_codes()
        {
            Db("insert into SysDepartmentV (BMDM, BMMC, ZT, SortCode, orgId, QDDM) values ('D1','Internal','1','nk','o1','Q1'), ('D2','Surgery','0','wk','o1','Q2'), ('D3','Internal','1','nk','o2','Q3')");
            var repo = Composition.Get<ISysDepartmentRepo>();

            // With no status both o1 departments count, and "1" keeps only D1.
            Assert.Equal(2, repo.GetList("o1").Count);
            Assert.Equal("D1", repo.GetList("o1", "1").Single().BMDM);
            // A blank status is ignored. The keyword "tern" matches Internal, while "w" matches D2
            // only through its SortCode wk.
            Assert.Equal("D1", repo.GetList("o1", " ", "tern").Single().BMDM);
            Assert.Equal("D2", repo.GetList("o1", null, "w").Single().BMDM);
            Assert.Equal("Internal", repo.GetNameByCode("D1", "o1"));
            // An empty code or a null organisation finds nothing.
            Assert.Null(repo.GetNameByCode("", "o1"));
            Assert.Null(repo.GetNameByCode("D1", null));
            // GetEntityByCode looks up by QDDM, so D2's own code finds nothing; likewise
            // GetCodeByNameFirstOrDefault returns QDDM.
            Assert.Equal("D2", repo.GetEntityByCode("Q2", "o1").BMDM);
            Assert.Null(repo.GetEntityByCode("D2", "o1"));
            Assert.Equal("Q2", repo.GetCodeByNameFirstOrDefault("Surgery", "o1"));
        }

        [Fact]
        public void Diagnoses_list_and_lookups()
        {
            Db("insert into SysDiagnosisV (zddm, zdmc, pym, ICD10, synxzd, ybnhlx, orgId) values ('Z1','Cold','gm','J00','1','A','o1'), ('Z2','Fever','fr','R50','2','B','o1'), ('Z3','Cold','gm','J00','1','A','o2')");
            var repo = Composition.Get<ISysDiagnosisRepo>();

            Assert.Equal(2, repo.GetList("o1", null).Count);
            // The keyword "g" matches Z1's pym gm. The third argument filters synxzd and the
            // fourth filters ybnhlx.
            Assert.Equal("Z1", repo.GetList("o1", "g").Single().zddm);
            Assert.Equal("Z2", repo.GetList("o1", "", "2").Single().zddm);
            Assert.Equal("Z1", repo.GetList("o1", "", null, "A").Single().zddm);
            Assert.Equal("Fever", repo.GetEntityByCode("o1", "Z2").zdmc);
            // Z2 exists only in o1.
            Assert.Null(repo.GetEntityByCode("o2", "Z2"));
            Assert.Equal("J00", repo.SelectData("o1", "Z1").ICD10);
            Assert.Equal("Z2", repo.SelectDataByICD10("o1", "R50").zddm);
        }

        [Fact]
        public void Roles_one_page_by_keyword_ordered_by_sort()
        {
            Db("insert into SysRole (Id, OrganizeId, Code, Name, Sort) values ('a','o1','A1','Admin',3), ('b','o1','A2','audit',1), ('c','o1','A3','Admin2',2), ('d','o1','X','Other',0), ('e','o2','A4','Admin',0)");
            var repo = Composition.Get<ISysRoleRepo>();
            var pagination = new Pagination { rows = 2, page = 1, sidx = "Code", sord = "asc" };

            // Keyword "A" matches a, b and c, giving 3 records. The expected "ba" shows the page
            // is cut by sidx Code (A1, A2, so a and b) and then ordered by Sort (b 1, a 3). With
            // nine rows and "dmin", both a and c fit, and Sort orders them c (2), a (3).
            Assert.Equal("ba", string.Concat(repo.GetPagintionList("o1", pagination, "A").Select(r => r.Id)));
            Assert.Equal(3, pagination.records);
            Assert.Equal("ca", string.Concat(repo.GetPagintionList("o1", new Pagination { rows = 9, page = 1, sidx = "Code" }, "dmin").Select(r => r.Id)));
        }

        [Fact]
        public void Staff_of_organisation_by_number_and_name()
        {
            Db("insert into V_Sys_StaffInfo (OrganizeId, gh, Name) values ('o1','001','Zhang'), ('o1','002','Li'), ('o2','003','Wang')");
            var repo = Composition.Get<ISysStaffRepo>();

            Assert.Equal(2, repo.GetValidStaffListByOrganizeId("o1").Count);
            Assert.Equal("Li", repo.GetValidStaffByGh("002", "o1").Name);
            // 003 belongs to o2.
            Assert.Null(repo.GetValidStaffByGh("003", "o1"));
            Assert.Equal("Zhang", repo.GetNameByGh("001", "o1"));
        }

        [Fact]
        public void TCM_syndromes_list_and_by_code()
        {
            Db("insert into V_SYSTCMSYNDROME (OrganizeId, EnCode, FullName) values ('o1','T1','Wind cold'), ('o1','T2','Damp heat'), ('o2','T3','Wind heat')");
            var repo = Composition.Get<ISysTCMSyndromeRepo>();

            Assert.Equal(2, repo.GetList("o1", null).Count);
            // The keyword matches FullName ("Wind" keeps T1, since T3 is in o2) and also EnCode
            // ("T2").
            Assert.Equal("T1", repo.GetList("o1", "Wind").Single().EnCode);
            Assert.Equal("T2", repo.GetList("o1", "T2").Single().EnCode);
            Assert.Equal("Damp heat", repo.GetEntityByCode("o1", "T2").FullName);
            Assert.Null(repo.GetEntityByCode("o1", null));
        }
    }
}
