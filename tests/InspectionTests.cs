/*
 * Tests reading inspections back. case_info holds one inspection of a case and case_row its lines
 * per floor. The report methods select these by case, date range or inspection id. Rows are
 * inserted with SQL, so the reads are tested apart from the program's own writes. A further test
 * checks the QR code round trip and restores the row in finally, and the last compares
 * GetVersionNeeded with this build's file version.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class InspectionTests : Database
    {
        readonly BLL bll = new BLL();

        [Fact]
        public void A_case_reports_its_inspections_by_date_with_their_lines_by_floor()
        {
            int caseId = Insert("insert into case_number(case_number, address, enabled) values(@p0, @p1, true)", "1001", "Vej 1");
            int fan = Insert("insert into exhaust_fan_type(type, enabled) values(@p0, true)", "Nilan");
            int installation = Insert("insert into installation_type(type, enabled) values(@p0, true)", "Genvex");
            string info = "insert into case_info(case_id, inspection_date, installation_type_id, ceiling_access, wind_speed, temperature, user_id) values(@p0, @p1, @p2, @p3, @p4, @p5, 1)";
            // march and may are case_info ids. Lines hang from these, not from the case id.
            int march = Insert(info, caseId, new DateTime(2026, 3, 2), installation, "Ja", "3", "12");
            int may = Insert(info, caseId, new DateTime(2026, 5, 10), installation, "Nej", "5", "18");
            string line = "insert into case_row(case_id, floor, not_home, kitchen_exhaust_fan_type_id, kitchen_leaky_faucet, bathroom_mold, notes, got_key, inspection_date) values(@p0, @p1, @p2, @p3, false, 2, @p4, true, @p5)";
            Insert(line, march, "10", new TimeSpan(9, 30, 0), fan, "Hans Hansen", new DateTime(2026, 3, 2));
            Insert(line, march, "9", TimeSpan.Zero, fan, "", new DateTime(2026, 3, 2));
            Insert(line, may, "1", TimeSpan.Zero, fan, "", new DateTime(2026, 5, 10));

            // Only the March inspection falls between 1 and 31 March.
            DataTable report = bll.GetReportInfo(caseId, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31));
            // The date comes back as dd-MM-yyyy text, the user as the admin's full name, and
            // columns never inserted as DBNull.
            Assert.Equal(new object[] { march, "1001", "Vej 1", "02-03-2026", "Genvex", DBNull.Value, DBNull.Value, DBNull.Value, "Ja", DBNull.Value, "3", "12", "Administrator" },
                report.Rows.Cast<DataRow>().Single().ItemArray);

            DataTable lines = bll.GetAllReportInfo(march);
            // Lines sort by floor numerically, 9 before 10.
            Assert.Equal(new[] { "9", "10" }, lines.Rows.Cast<DataRow>().Select(row => row[0]));
            // Spot checks by column index on the floor 10 line: the time as text, the fan type's
            // name in place of its id, and the fixed values from the insert.
            Assert.Equal(new object[] { "09:30:00", "Nilan", false, 2, "Hans Hansen", true, "02-03-2026" },
                new[] { 1, 2, 9, 19, 32, 33, 34 }.Select(column => lines.Rows[1][column]));
            Assert.Equal(2, bll.GetReportRowCount(march));
            // caseId + 100 is no inspection id, so the count is expected to be 0 rather than an
            // error.
            Assert.Equal(0, bll.GetReportRowCount(caseId + 100));

            // GetInfoId is expected to list the case's inspections oldest first.
            Assert.Equal(new[] { march, may }, bll.GetInfoId(caseId).Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row[0])));
            DataTable rowData = bll.GetCaseRowData(caseId);
            Assert.Equal(new[] { "Sags Nr.", "Dato" }, rowData.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
            Assert.Equal(new[] { "1001 02-03-2026", "1001 10-05-2026" }, rowData.Rows.Cast<DataRow>().Select(row => $"{row[0]} {row[1]:dd-MM-yyyy}"));
            // Only the May inspection lies between April and June.
            Assert.Equal(new object[] { "1001", "10-05-2026" },
                bll.GetCaseWithDate(caseId, new DateTime(2026, 4, 1), new DateTime(2026, 6, 1)).Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void UpdateQrCode_replaces_the_code_that_GetQrCode_gives()
        {
            try
            {
                Assert.Equal(new[] { "Den nye qr kode er nu blevet gemt" }, Dialogs.Answer(() => bll.UpdateQrCode(new byte[] { 1, 2, 3 }, "2.0", "Rettelser")));
                Assert.Equal(new object[] { new byte[] { 1, 2, 3 }, "2.0", "Rettelser" }, bll.GetQrCode().Rows.Cast<DataRow>().Single().ItemArray);
            }
            finally
            {
                // Puts the qr_code row back to its seeded values so later tests read them.
                Scalar("update qr_code set qr_code = null, version_number = @p0, patch_notes = ''", "1.0.0.0");
            }
        }

        [Fact]
        public void GetVersionNeeded_gives_the_version_of_this_build()
        {
            // The built assembly's FileVersion must equal the first cell the database returns.
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(BLL).Assembly.Location).FileVersion, bll.GetVersionNeeded().Rows[0][0]);
        }
    }
}
