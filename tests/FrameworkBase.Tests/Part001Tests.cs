using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Repository;
using Xunit;

namespace FrameworkBase.Tests
{
    public class Part001Tests
    {
        private const string Schema = "001_FrameworkBaseRepository/Schema.sql";

        [Fact]
        public void SysConfigRepo_SubmitForm_then_GetValueByCode()
        {
            var db = Composition.Compose(Schema, typeof(SysConfigRepo));
            var repo = Composition.Get<ISysConfigRepo>();

            repo.SubmitForm(new SysConfigEntity { Code = "PAGE_SIZE", Value = "20", zt = "1" }, null);

            Assert.Equal("20", repo.GetValueByCode("PAGE_SIZE"));
            Assert.Equal(1L, Composition.Execute(db, "select count(*) from SysConfig where Code='PAGE_SIZE'"));
        }
    }
}
