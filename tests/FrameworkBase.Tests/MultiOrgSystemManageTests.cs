/*
 * Checks the MultiOrg organisation, base data, item, config and catalogue-comparison services on a
 * fresh schema-built database per test. Compose builds it and runs the seed SQL, and the services
 * come from Composition.Get. Most seeds pair the expected rows with an inactive row and a second
 * organisation, so the assertions show both a status filter and an organisation filter at work.
 */
using FrameworkBase.MultiOrg.DmnService;
using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using FrameworkBase.MultiOrg.Domain.IDomainServices.SystemManage;
using System.Linq;
using Xunit;

namespace FrameworkBase.Tests
{
    public class MultiOrgSystemManageTests
    {
        private static string Compose(string sql)
        {
            var db = Composition.Compose("FrameworkBase.MultiOrg.Repository/Schema.sql", typeof(SysOrganizeDmnService));
            Composition.Execute(db, sql);
            return db;
        }

        /// <summary>
        /// Values are Id, parent, code, name, kind and status. Group g holds hospital h, which has
        /// clinic c, and closed x, which has clinic xc; o is a separate hospital. u1 works in h and
        /// u2 in g.
        /// </summary>
        private const string Orgs = @"insert into SysOrganizeV values ('g',null,'G','Group','Group','1'), ('h','g','H1','Hospital 1','Hospital','1'),
('c','h','C1','Clinic 1','Clinic','1'), ('x','g','X','Closed','Hospital','0'), ('xc','x','XC','Below closed','Clinic','1'), ('o',null,'O','Other','Hospital','1');
insert into SysUserV (Id, OrganizeId) values ('u1','h'), ('u2','g');";

        private static string[] Ids(System.Collections.Generic.IEnumerable<MultiOrg.Domain.Entity.SysOrganizeVEntity> list)
        {
            // Ids are sorted so the assertions do not depend on the order the service returns.
            return list.Select(p => p.Id).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void GetValidListByParentOrg_gives_the_valid_organisations_below_the_parent_and_the_parent_as_asked()
        {
            Compose(Orgs);
            var service = Composition.Get<ISysOrganizeDmnService>();
            // Below g the valid organisations are h and c. x is closed, and xc, though valid, lies
            // under it, so neither appears. The parent g is included unless false is passed, and a
            // closed parent gives nothing.
            Assert.Equal(new[] { "c", "g", "h" }, Ids(service.GetValidListByParentOrg("g")));
            Assert.Equal(new[] { "c", "h" }, Ids(service.GetValidListByParentOrg("g", false)));
            Assert.Empty(service.GetValidListByParentOrg("x"));
        }

        [Fact]
        public void Organisation_name_code_type_and_medical_lists_come_from_its_row()
        {
            Compose(Orgs);
            var service = Composition.Get<ISysOrganizeDmnService>();
            Assert.Equal("Hospital 1", service.GetNameByOrgId("h"));
            Assert.Equal("C1", service.GetCodeByOrgId("c"));
            Assert.Null(service.GetNameByOrgId("none"));
            // The kind column decides IsHospital and IsClinic, and a group or an unknown id is not
            // medical.
            Assert.True(service.IsHospital("h") && !service.IsClinic("h") && service.IsMedicalOrganize("h"));
            Assert.True(service.IsClinic("c") && !service.IsHospital("c") && service.IsMedicalOrganize("c"));
            Assert.False(service.IsMedicalOrganize("g") || service.IsMedicalOrganize("none"));
            // The full medical list takes every valid hospital and clinic whatever its parent, so
            // xc appears though x is closed.
            Assert.Equal(new[] { "c", "h", "o", "xc" }, Ids(service.GetMedicalOrganizeList()));
            // By user, the list is the medical organisations at and below the user's organisation:
            // from g it reaches h and c, and from h it also gives h and c.
            Assert.Equal(new[] { "c", "h" }, Ids(service.GetMedicalOrganizeListByUserId("u2")));
            Assert.Equal(new[] { "c", "h" }, Ids(service.GetMedicalOrganizeListByUserId("u1")));
            Assert.Empty(service.GetMedicalOrganizeListByUserId("nobody"));
        }

        [Fact]
        public void Charge_items_and_drugs_are_read_by_organisation_category_keyword_and_code()
        {
            Compose(@"insert into SysChargeCategoryV values ('h','01','Exam','1'), ('h','02','Old','0'), ('o','01','Exam','1');
insert into SysChargeItemV values ('h','X1','Blood test','xy','01','time',12.5,'1'), ('h','X2','Old test','jy','01','time',1,'0'), ('o','X1','Blood test','xy','01','time',1,'1');
insert into SysMedicineComplexV values ('h','Y1','Aspirin','asp','T','box',3.2,'1'), ('h','Y2','Stopped','asp','T','box',1,'0');
insert into SysChargeItemZxks values ('h','X1','K1'), ('h','X1','K2'), ('o','X1','K3');
insert into SysDepartmentV (BMDM, BMMC, orgId) values ('K1','Lab','h'), ('K2','Ward','h'), ('K3','Lab','o');");
            var service = Composition.Get<IBaseDataDmnService>();
            // Charge items and drugs are merged and tagged sfxm or yp. X2 and Y2 are inactive and
            // o's rows belong to another organisation, which leaves X1 at 12.5 and Y1 at 3.2.
            var all = service.SelectSfxmYp(new SelectSfxmYpFilterDTO { OrgId = "h" });
            Assert.Equal(new[] { "sfxm:X1:12.5", "yp:Y1:3.2" }, all.Select(p => p.Type + ":" + p.Code + ":" + p.dj).OrderBy(p => p).ToArray());
            // Keyword "as" matches Y1's pym asp.
            Assert.Equal("Y1", service.SelectSfxmYp(new SelectSfxmYpFilterDTO { OrgId = "h", Keyword = "as" }).Single().Code);
            Assert.Equal("01", service.SelectSfdl("h").Single().dlCode);
            Assert.Equal("X1", service.SelectSfxm("01", "h").Single().sfxmCode);
            // Category 02 has no items.
            Assert.Empty(service.SelectSfxm("02", "h"));
            Assert.Equal("Aspirin", service.GetYpDetails("h", "Y1").ypmc);
            // Y1 exists only in h.
            Assert.Null(service.GetYpDetails("o", "Y1"));
            // K1 and K2 are X1's departments in h, while K3 belongs to the same item code in o.
            Assert.Equal(new[] { "K1", "K2" }, service.GetSfxmZxksList("h", "X1").Select(p => p.BMDM).OrderBy(p => p).ToArray());
        }

        [Fact]
        public void Wards_usages_nations_and_frequencies_give_the_valid_rows()
        {
            Compose(@"insert into V_Sys_StaffInfo (OrganizeId, gh, DepartmentCode) values ('h','001','K1'), ('o','001','K2');
insert into SysWardV values ('h','B1','Ward 1','K1','1'), ('h','B2','Ward 2','K1','0'), ('h','B3','Ward 3','K2','1'), ('o','B4','Ward 4','K1','1');
insert into SysMedicineUsageV values ('1','Oral','1'), ('2','Old','0');
insert into SysMedicineFormulationUsageV values ('T','1','1'), ('T','2','0');
insert into SysNationV values ('01','Han','1'), ('99','Old','0');
insert into SysMedicalOrderFrequencyV values ('h','bid','Twice a day','1'), ('h','old','Old','0'), ('o','qd','Daily','1');");
            var service = Composition.Get<IBaseDataDmnService>();
            // Staff 001 of h is in K1, so only h's active K1 ward B1 is returned. B2 is inactive,
            // B3 belongs to K2 and B4 to o.
            Assert.Equal("B1:Ward 1", service.GetWardListByStaffGh("001", "h").Select(p => p.bqCode + ":" + p.bqmc).Single());
            // These lists take no organisation and keep only rows with status "1".
            Assert.Equal("Oral", service.GetMediUsageList().Single().yfmc);
            Assert.Equal("1", service.GetMediFormlUsageList().Single().yfCode);
            Assert.Equal("Han", service.GetmzList().Single().mzmc);
            Assert.Equal("bid", service.GetOrderFrequencyList("h").Single().Code);
            Assert.Empty(service.GetOrderFrequencyList("none"));
        }

        [Fact]
        public void Dictionary_entries_are_read_by_organisation_type_code_and_status_and_the_TopOrg_forms_read_the_same()
        {
            Compose(@"insert into SysItemsDetailV values ('h','Sex','M','Male','1'), ('h','Sex','F','Female','0'), ('h','Pay','C','Cash','1'), ('o','Sex','M','Male','1');
insert into SysItemsV values ('Sex','Sex','1'), ('Old','Old','0');");
            var service = Composition.Get<IItemDmnService>();
            string Codes(System.Collections.Generic.IList<MultiOrg.Domain.Entity.SysItemsDetailVEntity> list) => string.Join(",", list.Select(p => p.Code).OrderBy(p => p));
            // Without a status both active and inactive entries of h come back, and "1" keeps the
            // active ones.
            Assert.Equal("C,F,M", Codes(service.GetItemsDetailListByOrgId("h")));
            Assert.Equal("C,M", Codes(service.GetItemsDetailListByOrgId("h", "1")));
            Assert.Equal("F,M", Codes(service.GetItemsDetailListByOrgIdAndItemCode("h", "Sex")));
            Assert.Equal("M", Codes(service.GetItemsDetailListByOrgIdAndItemCode("h", "Sex", "1")));
#pragma warning disable CS0618
            Assert.Equal("C,M", Codes(service.GetItemsDetailListByTopOrg("h", "1")));
            Assert.Equal("M", Codes(service.GetItemsDetailListByTopOrgAndItemCode("h", "Sex", "1")));
#pragma warning restore CS0618
            // Only the active item type Sex is valid.
            Assert.Equal("Sex", service.GetValidItemTypeList().Single().Code);
        }

        [Fact]
        public void Settings_are_listed_by_organisation_and_keyword_and_fetched_by_id()
        {
            Compose("insert into SysConfig values ('1','h','PAGE_SIZE','Page size','20','1'), ('2','h','TITLE','Title','HIS','1'), ('3','o','PAGE_SIZE','Page size','10','1')");
            var service = Composition.Get<ISysConfigDmnService>();
            // The keyword matches the name ("size" against Page size) and the code ("TIT" against
            // TITLE), and only h's rows count.
            Assert.Equal(new[] { "1", "2" }, service.GetAllConfigs(null, "h").Select(p => p.Id).OrderBy(p => p).ToArray());
            Assert.Equal("1", service.GetAllConfigs("size", "h").Single().Id);
            Assert.Equal("2", service.GetAllConfigs("TIT", "h").Single().Id);
            // GetConfigForm takes the Id alone, so o's row 3 is found.
            Assert.Equal("10", service.GetConfigForm("3").Single().Value);
        }

        [Fact]
        public void Catalogue_comparison_reads_the_valid_details_of_a_catalogue_and_third_party()
        {
            // m1 and m2 compare Freq with YB and NH, and m3 (Use) is inactive. Detail d2 is
            // inactive, and d4 hangs under m3.
            Compose(@"insert into TTCataloguesComparisonMain values ('m1','h','Freq','Frequency','YB','1'), ('m2','h','Freq','Frequency','NH','1'), ('m3','h','Use','Usage','YB','0');
insert into TTCataloguesComparisonDetail values ('d1','m1','h','bid','Twice','B2','Twice a day','1'), ('d2','m1','h','qd','Daily','Q1','Daily','0'),
('d3','m2','h','bid','Twice','NB','Twice','1'), ('d4','m3','h','oral','Oral','O','Oral','1');");
            var service = Composition.Get<ITTCataloguesComparisonDmnService>();
            var item = service.GetTTItem("h", "Freq", "bid", "YB");
            // First, Second and Third come from active detail d1: the code bid, the matched code
            // B2 and its name.
            Assert.Equal("bid|B2|Twice a day", item.First + "|" + item.Second + "|" + item.Third);
            Assert.Null(service.GetTTItem("h", "Freq", "qd", "YB"));
            Assert.Equal("d1", service.GetTTItem("h", "Freq", "YB").Single().Id);
            // Use's main row is inactive, so its active detail d4 is not returned.
            Assert.Empty(service.GetTTItem("h", "Use", "YB"));
            Assert.Equal(new[] { "m1", "m2" }, service.GetValidMainList("h").Select(p => p.Id).OrderBy(p => p).ToArray());
            // The detail list counts all four of h's rows, including the inactive d2 and m3's d4.
            Assert.Equal(4, service.GetDetailListByOrgId("h").Count);
            Assert.Empty(service.GetDetailListByOrgId("o"));
        }
    }
}
