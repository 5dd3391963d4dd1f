/*
 * Exercises the two Excel report paths against a test database. ExportToExcel, without a licence,
 * only shows a loading bar. CreateActiveCaseReport fills a workbook from the case_number rows into
 * the configured report folder. Each test compares the folder's file list before and after a run
 * to find or rule out a saved file. Settings, static fields and the moved template are restored in
 * finally blocks, so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class ReportTests : Database
    {
        /// <summary>
        /// Copied once per test instance; the second test overwrites this setting in memory and
        /// writes this copy back.
        /// </summary>
        readonly string reportPath = Properties.Settings.Default["reportPath"].ToString();
        /// <summary>
        /// The last test renames this file so the active case list cannot find it.
        /// </summary>
        readonly string template = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Ventilation Rapport\\case-master.xlsx";

        [Fact]
        public void Without_a_licence_ExportToExcel_only_runs_its_loading_bar_and_writes_no_workbook()
        {
            // Insert returns the new row's id, which becomes the only case handed to the export.
            int caseId = Insert("insert into case_number(case_number, enabled) values(@p0, true)", "1001");
            string[] before = Directory.GetFiles(reportPath);
            new CreateReport().ExportToExcel(new List<int> { caseId }, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31));
            LoadingForm loadingBar = Application.OpenForms.OfType<LoadingForm>().Single();
            try
            {
                Assert.Equal(2500, loadingBar.pb_Loading.Maximum);
                // Its timer moves the bar through this thread's messages.
                for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end && loadingBar.pb_Loading.Value == 0; Thread.Sleep(20))
                    Application.DoEvents();
                Assert.True(loadingBar.pb_Loading.Value > 0);
                // An unchanged file list shows that the export wrote no workbook.
                Assert.Equal(before, Directory.GetFiles(reportPath));
            }
            finally
            {
                ((System.Threading.Timer)typeof(CreateReport).GetField("tempTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Dispose();
                // Together with disposing the static timer above, this sets allowTempStart back to
                // true, so a later export in the same process starts from that state rather than
                // from this test's leftovers.
                typeof(CreateReport).GetField("allowTempStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
                loadingBar.Close();
            }
        }

        [Fact]
        public void The_active_case_list_holds_the_enabled_cases_with_their_active_user_from_row_2()
        {
            string case_ = "insert into case_number(case_number, address, enabled, active_user_id) values(@p0, @p1, @p2, @p3)";
            // Three cases: one enabled with a user, one disabled, and one enabled with no user,
            // whose leading zero must survive in the sheet.
            Insert(case_, "1001", "Vej 1", true, 1);
            Insert(case_, "1002", "Vej 2", false, 1);
            Insert(case_, "0103", "Vej 3", true, null);
            string[] before = Directory.GetFiles(reportPath);

            // The workbook is saved; opening it afterwards fails on this Mono (see JOBS.md).
            Assert.Equal(new[] { "Noget gik galt under forsøget på at generere en liste af aktive sager, prøve igen og kontakt adimistratoren hvis det igen ikke virker." },
                Dialogs.Answer(() => new CreateActiveCaseReport().CreateReport()));
            // The new workbook is the single file that was not in the folder before, so any other
            // file appearing meanwhile would make Single throw.
            string saved = Directory.GetFiles(reportPath).Except(before).Single();
            try
            {
                Assert.StartsWith("Sag liste ", Path.GetFileName(saved));
                using (var workbook = new XLWorkbook(saved))
                {
                    IXLWorksheet sheet = workbook.Worksheet(1);
                    // Each of the first four rows joins five cells with spaces. The disabled case
                    // 1002 is left out, the userless case gets the placeholder text in both name
                    // columns, and the blank fourth row shows nothing follows.
                    Assert.Equal(new[] { "Sagsnummer Adresse Aktiv Brugernavn Fulde navn", "1001 Vej 1 Ja admin Administrator", "0103 Vej 3 Ja Ingen bruger er tilknyttet sagen Ingen bruger er tilknyttet sagen", "" },
                        Enumerable.Range(1, 4).Select(row => string.Join(" ", Enumerable.Range(1, 5).Select(column => sheet.Cell(row, column).GetString())).Trim()));
                    // Text format keeps 0103 from being stored as the number 103.
                    Assert.Equal("@", sheet.Cell(3, 1).Style.NumberFormat.Format);
                }
            }
            finally
            {
                File.Delete(saved);
            }

            // A report folder that can't be made, as a file stands there: the same message, and
            // the loading bar is closed.
            string file = Path.GetTempFileName();
            // The change is in memory only; finally puts the original path back and deletes the
            // temp file.
            Properties.Settings.Default["reportPath"] = file + "/";
            try
            {
                Assert.Equal(new[] { "Noget gik galt under forsøget på at generere en liste af aktive sager, prøve igen og kontakt adimistratoren hvis det igen ikke virker." },
                    Dialogs.Answer(() => new CreateActiveCaseReport().CreateReport()));
                Assert.Empty(Application.OpenForms.OfType<LoadingForm>());
            }
            finally
            {
                Properties.Settings.Default["reportPath"] = reportPath;
                File.Delete(file);
            }
        }

        [Fact]
        public void The_active_case_list_without_its_template_says_so()
        {
            // The finally block renames the template back even if the assertion fails, since the
            // other report tests need it.
            File.Move(template, template + ".bak");
            try
            {
                Assert.Equal(new[] { "excel documented der bruges til at lave rapporten kunne ikke finds, kontakt adimistratoren" },
                    Dialogs.Answer(() => new CreateActiveCaseReport().CreateReport()));
            }
            finally
            {
                File.Move(template + ".bak", template);
            }
        }
    }
}
