/*
 * Tests case numbers and floors through BLL against the reset database: adding, searching,
 * reassigning and disabling cases, and adding, renaming, enabling, mending and deleting floors.
 * Each refusal is checked both by the exact MessageBox text that Dialogs.Answer records and by the
 * false return. Floors and Cases turn the returned tables into "name Ja/Nej" strings by fixed
 * column indices, so these tests depend on the column order of GetAllFloors and GetAllReport.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class CaseTests : Database
    {
        readonly BLL bll = new BLL();

        [Fact]
        public void Cases_are_added_by_the_signed_in_user_listed_reassigned_and_disabled()
        {
            // The expected creater_id of 1 below is the seeded admin, so signing in must come
            // before adding cases.
            Assert.True(Program.SignIn("admin", "admin123"));
            // Inserts a user with an empty password and salt, and Insert returns the new user's
            // id.
            int jens = Insert("insert into user(username, new_password, full_name, salt) values(@p0, '', @p1, '')", "jens", "Jens Hansen");

            Assert.True(bll.AddCaseNumber("1001", "Vej 1", jens));
            Assert.True(bll.AddCaseNumber("12", "Vej 2", jens));
            // concat_ws joins the columns with spaces, so one Scalar checks creator, original
            // user, active user and version together.
            Assert.Equal($"1 {jens} {jens} 1.0.0.0", Scalar("select concat_ws(' ', creater_id, original_user_id, active_user_id, program_version) from case_number where case_number = @p0", "1001"));

            // Sorted by number, the newest first; the search matches any part of the number.
            Assert.Equal(new[] { "1001 Ja", "12 Ja" }, Cases(bll.GetAllReport("")));
            // "00" occurs only inside 1001, so the search keeps just that case.
            Assert.Equal(new[] { "1001 Ja" }, Cases(bll.GetAllReport("00")));
            // Column 1 holds the number. The order expected here is 12 before 1001, the reverse of
            // GetAllReport's order.
            Assert.Equal(new[] { "12", "1001" }, bll.GetAllReportNumbers("1").Rows.Cast<DataRow>().Select(row => row[1]));

            int caseId = Convert.ToInt32(Scalar("select case_id from case_number where case_number = @p0", "1001"));
            Assert.True(bll.ChangeActiveUser(caseId, 1));
            bll.EnableDisableCaseNumber(caseId, false);
            // Reassigning is expected to change only active_user_id, while original_user_id keeps
            // the inserted user.
            Assert.Equal($"{jens} 1", Scalar("select concat_ws(' ', original_user_id, active_user_id) from case_number where case_id = @p0", caseId));
            // The disabled case now shows Nej and sorts after the enabled one.
            Assert.Equal(new[] { "12 Ja", "1001 Nej" }, Cases(bll.GetAllReport("")));
        }

        [Fact]
        public void AddCaseNumber_refuses_an_empty_or_existing_case_number()
        {
            Assert.True(bll.AddCaseNumber("1001", "Vej 1", 1));
            // A blank number and a duplicate each give exactly one message. The count check below
            // shows neither added a row.
            foreach (var (caseNumber, text) in new[] { (" ", "Du skal skrive et sagsnummer før du gemmer"), ("1001", "Det sagsnummer er allerede i databasen") })
            {
                bool added = true;
                Assert.Equal(new[] { text }, Dialogs.Answer(() => added = bll.AddCaseNumber(caseNumber, "Vej 2", 1)));
                Assert.False(added);
            }
            Assert.Equal(1L, Scalar("select count(*) from case_number"));
        }

        [Fact]
        public void Floors_are_added_without_leading_spaces_listed_by_number_renamed_enabled_and_mended()
        {
            int caseId = Insert("insert into case_number(case_number, enabled) values(@p0, true)", "1001");
            // The leading spaces are expected to be stripped, giving floor 10.
            Assert.True(bll.AddFloor(caseId, "  10"));
            Assert.True(bll.AddFloor(caseId, "9"));
            // Listed numerically, so 9 comes before 10 rather than in text order.
            Assert.Equal(new[] { "9 Ja", "10 Ja" }, Floors(caseId));

            int floorId = Convert.ToInt32(Scalar("select floor_id from floor where floor_name = @p0", "9"));
            Assert.True(bll.EditFloorName("2", floorId));
            // Switches every floor off directly. EditFloor on one id is then expected to turn only
            // that floor back on.
            Scalar("update floor set enabled = false");
            Assert.True(bll.EditFloor(floorId));
            Assert.Equal(new[] { "2 Ja", "10 Nej" }, Floors(caseId));
            bll.EnabledAllFloors(caseId);
            Assert.Equal(new[] { "2 Ja", "10 Ja" }, Floors(caseId));

            // Inserted without AddFloor, so the leading and trailing spaces stay for FixFloorNames
            // to meet.
            Insert("insert into floor(case_id, floor_name, enabled) values(@p0, @p1, true), (@p0, @p2, true)", caseId, "  3", " 4 ");
            Assert.Equal("2", bll.FixFloorNames());
            // After mending, the leading space of 3 is gone, the trailing space of 4 stays, and
            // the order is numeric.
            Assert.Equal(new[] { "2 Ja", "3 Ja", "4  Ja", "10 Ja" }, Floors(caseId));

            // With the database out of reach the read fails: its messages, then null, not an exception.
            string connectionString = Properties.Settings.Default["connectionString"].ToString();
            // Adding Port=1 after the host points the connection at a port with no server.
            Properties.Settings.Default["connectionString"] = connectionString.Replace("Server=localhost;", "Server=localhost;Port=1;");
            try
            {
                string mended = "";
                Assert.Equal(2, Dialogs.Answer(() => mended = new BLL().FixFloorNames()).Count);
                Assert.Null(mended);
            }
            finally
            {
                Properties.Settings.Default["connectionString"] = connectionString;
            }
        }

        [Fact]
        public void AddFloor_refuses_no_case_an_empty_name_an_existing_floor_and_a_star()
        {
            int caseId = Insert("insert into case_number(case_number, enabled) values(@p0, true)", "1001");
            Assert.True(bll.AddFloor(caseId, "2"));
            // Case id 0 stands for no case chosen. Each bad input must give its own message, and "
            // 2" clashes with floor 2 once trimmed.
            foreach (var (id, floor, text) in new[]
            {
                (0, "3", "Du skal vælge et sagsnr. før du kan tilføje en ny sal"),
                (caseId, "  ", "Du skal skrive navnet på salen før du gemmer"),
                (caseId, " 2", "Den sal er allerede blevet tilføjet"),
                (caseId, "3*", "Der må ikke bruges * i sal navn"),
            })
            {
                bool added = true;
                Assert.Equal(new[] { text }, Dialogs.Answer(() => added = bll.AddFloor(id, floor)));
                Assert.False(added);
            }
            Assert.Equal(new[] { "2 Ja" }, Floors(caseId));
        }

        [Fact]
        public void DeleteFloor_deletes_only_after_two_Yes_answers()
        {
            int caseId = Insert("insert into case_number(case_number, enabled) values(@p0, true)", "1001");
            bll.AddFloor(caseId, "2");
            int floorId = Convert.ToInt32(Scalar("select floor_id from floor"));
            bool deleted = true;

            // The first question names both floor and case, and No ends the deletion there.
            Assert.Equal(new[] { "Er du sikker på at du vil slette salen: 2 fra sagsnummer: 1001" },
                Dialogs.Answer(() => deleted = bll.DeleteFloor(floorId, "2", "1001"), DialogResult.No));
            Assert.False(deleted);
            // Yes then No gives two questions and still deletes nothing.
            Assert.Equal(2, Dialogs.Answer(() => deleted = bll.DeleteFloor(floorId, "2", "1001"), DialogResult.Yes, DialogResult.No).Count);
            Assert.False(deleted);
            Assert.Equal(new[] { "2 Ja" }, Floors(caseId));

            // Only two Yes answers in a row remove the floor.
            Dialogs.Answer(() => deleted = bll.DeleteFloor(floorId, "2", "1001"), DialogResult.Yes, DialogResult.Yes);
            Assert.True(deleted);
            Assert.Empty(Floors(caseId));
        }

        string[] Floors(int caseId)
        {
            // Column 1 is the floor name and column 3 the Ja/Nej enabled text.
            return bll.GetAllFloors(caseId).Rows.Cast<DataRow>().Select(row => row[1] + " " + row[3]).ToArray();
        }

        static string[] Cases(DataTable table)
        {
            // Column 1 is the case number and column 5 the Ja/Nej enabled text.
            return table.Rows.Cast<DataRow>().Select(row => row[1] + " " + row[5]).ToArray();
        }
    }
}
