/*
 * Runs one scenario over all eight type and placement catalogues. Each is given as its add, edit
 * and list methods plus three refusal texts: empty name, duplicate name and no row chosen. Model
 * catalogues share one set of texts and placement catalogues another. Every catalogue starts empty
 * after the reset, so the ids and orderings depend only on the rows added here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class CatalogueTests : Database
    {
        [Fact]
        public void Each_catalogue_adds_lists_and_edits_by_its_rules()
        {
            var bll = new BLL();
            string[] model = { "Du skal skrive et modelnavn før du gemmer", "Der er allerede en model med det navn", "Du skal vælge en model før du redigere den" };
            string[] placement = { "Du skal skrive et navnet på placeringen før du gemmer", "Den placering findes allerede", "Du skal vælge en placering før du redigere den" };
            var catalogues = new List<(Func<string, bool> add, Func<int, string, bool, bool> edit, Func<DataTable> list, string[] texts)>
            {
                (bll.AddExhaustFan, bll.EditExhaustFanInfo, bll.GetAllExhaustFan, model),
                (bll.AddValve, bll.EditValveInfo, bll.GetAllValve, model),
                (bll.AddFreshAirValve, bll.EditFreshAirValveInfo, bll.GetAllFreshAirValve, model),
                (bll.AddManagement, bll.EditManagementInfo, bll.GetAllManagement, model),
                (bll.AddInstallation, bll.EditInstallationInfo, bll.GetAllInstallation, model),
                (bll.AddMeasuringInstrument, bll.EditMeasuringInstrumentInfo, bll.GetAllMeasuringInstrument, model),
                (bll.AddManagementPlacement, bll.EditManagementPlacementInfo, bll.GetAllManagementPlacement, placement),
                (bll.AddInstallationPlacement, bll.EditInstallationPlacementInfo, bll.GetAllInstallationPlacement, placement),
            };

            foreach (var catalogue in catalogues)
            {
                bool result = false;
                // && runs the second add only if the first succeeded. No dialog may appear for
                // valid names.
                Assert.Empty(Dialogs.Answer(() => result = catalogue.add("Beta") && catalogue.add("Alfa")));
                Assert.True(result);

                // Each refusal must show exactly its own text and return false: a blank name, a
                // duplicate, id 0 for no row, and a rename onto Beta.
                foreach (var refused in new (Func<bool> call, string text)[]
                {
                    (() => catalogue.add(" "), catalogue.texts[0]),
                    (() => catalogue.add("Alfa"), catalogue.texts[1]),
                    (() => catalogue.edit(0, "Gamma", true), catalogue.texts[2]),
                    (() => catalogue.edit(Id(catalogue.list(), "Alfa"), " ", true), catalogue.texts[0]),
                    (() => catalogue.edit(Id(catalogue.list(), "Alfa"), "Beta", true), catalogue.texts[1]),
                })
                {
                    Assert.Equal(new[] { refused.text }, Dialogs.Answer(() => result = refused.call()));
                    Assert.False(result);
                }

                // A row keeps its own name; switched off it is listed after the active rows.
                Assert.True(catalogue.edit(Id(catalogue.list(), "Alfa"), "Alfa", false));
                // Beta stays enabled and lists before the disabled Alfa, although Alfa sorts first
                // alphabetically.
                Assert.Equal(new[] { "Beta Ja", "Alfa Nej" }, catalogue.list().Rows.Cast<DataRow>().Select(row => row[1] + " " + row[3]));
            }
        }

        static int Id(DataTable table, string name)
        {
            // Single throws unless exactly one row has that name, and column 0 is the id.
            return Convert.ToInt32(table.Rows.Cast<DataRow>().Single(row => (string)row[1] == name)[0]);
        }
    }
}
