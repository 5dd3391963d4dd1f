using System.Data;
using System.Linq;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class CatalogueTests : Database
    {
        [Fact]
        public void An_added_exhaust_fan_is_listed_as_active()
        {
            var bll = new BLL();
            bool added = false;
            Dialogs.Answer(() => added = bll.AddExhaustFan("Nilan VP 18"));

            Assert.True(added);
            DataRow row = bll.GetAllExhaustFan().Rows.Cast<DataRow>().Single(r => (string)r[1] == "Nilan VP 18");
            Assert.Equal("Ja", row[3]);
        }
    }
}
