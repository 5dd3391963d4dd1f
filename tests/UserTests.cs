/*
 * Covers user management in BLL and sign-in through Program, against a test database that holds
 * only the seeded administrator. Users are added through AddNewUser and then checked by signing
 * in, by reading the user table with Scalar, or through GetAllUsers and GetAllAppUsers. Each
 * refused call runs inside Dialogs.Answer. Its returned messages must equal the single expected
 * text, and the call's result must be false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class UserTests : Database
    {
        /// <summary>
        /// One instance serves each test; the signed-in user is read from BLL's static members, not
        /// from this instance.
        /// </summary>
        readonly BLL bll = new BLL();

        /// <summary>
        /// Discards the confirmation message and reads the new user_id back by username, so tests
        /// can pass it to the edit and password methods.
        /// </summary>
        int AddUser(string username, string password, bool program, bool app, bool admin)
        {
            Dialogs.Answer(() => bll.AddNewUser(username, password, "Jens Hansen", program, app, admin));
            return Convert.ToInt32(Scalar("select user_id from user where username = @p0", username));
        }

        [Fact]
        public void A_new_user_signs_in_with_its_password()
        {
            bool added = false;
            Assert.Equal(new[] { "Brugeren: Jens Hansen er nu blevet oprettet med brugernavnet: jens" },
                Dialogs.Answer(() => added = bll.AddNewUser("jens", "hemmelig", "Jens Hansen", true, false, false)));
            Assert.True(added);
            // GetSalt returns a table whose first cell holds the stored salt, expected to be 50
            // characters long.
            Assert.Equal(50, bll.GetSalt("jens").Rows[0][0].ToString().Length);

            // A successful sign-in sets BLL's static current user and admin flag, and stamps the
            // program version and login time on the user's row.
            Assert.True(Program.SignIn("jens", "hemmelig"));
            Assert.Equal("jens", BLL.CurrentUsername);
            Assert.Equal(Convert.ToInt32(Scalar("select user_id from user where username = @p0", "jens")), BLL.CurrentUserId);
            Assert.False(BLL.Admin);
            Assert.Equal("1.0.0.0", Scalar("select program_version from user where username = @p0", "jens"));
            Assert.IsType<DateTime>(Scalar("select program_login_datetime from user where username = @p0", "jens"));
        }

        [Fact]
        public void Sign_in_refuses_a_wrong_password_an_unknown_user_and_a_user_without_program_access()
        {
            AddUser("jens", "hemmelig", true, false, false);
            AddUser("app", "hemmelig", false, true, false);
            bool signedIn = true;

            // A wrong password and an unknown username produce the same message, so the dialog
            // does not show which of the two failed.
            foreach (var (username, password) in new[] { ("jens", "forkert"), ("ukendt", "hemmelig") })
            {
                Assert.Equal(new[] { "Brugernavnet eller adgangskoden var forkert" }, Dialogs.Answer(() => signedIn = Program.SignIn(username, password)));
                Assert.False(signedIn);
            }
            // A user with app access only is refused with a separate message, even though the
            // password is right.
            Assert.Equal(new[] { "Denne konto har ikke tilladelse til at logge ind i det her program" }, Dialogs.Answer(() => signedIn = Program.SignIn("app", "hemmelig")));
            Assert.False(signedIn);
        }

        [Fact]
        public void AddNewUser_refuses_empty_names_short_passwords_and_a_taken_user_name()
        {
            // Each tuple is one refusal. A blank here is a single space, so whitespace-only names
            // count as empty, and four characters is one short of the password minimum.
            foreach (var (username, password, fullName, text) in new[]
            {
                (" ", "hemmelig", "Jens", "Du skal indtaste et brugernavn"),
                ("jens", "1234", "Jens", "Adgangskoden skal være på mindst 5 tegn"),
                ("jens", "hemmelig", " ", "Du skal indtaste brugers fulde navn"),
                ("admin", "hemmelig", "Jens", "Brugernavnet er allerede taget"),
            })
            {
                bool added = true;
                Assert.Equal(new[] { text }, Dialogs.Answer(() => added = bll.AddNewUser(username, password, fullName, true, true, false)));
                Assert.False(added);
            }
            // The count is still the one seeded user, so no refused call wrote a row; count(*)
            // comes back as a long.
            Assert.Equal(1L, Scalar("select count(*) from user"));
        }

        [Fact]
        public void ChangePassword_needs_five_characters_and_only_the_new_password_signs_in()
        {
            int id = AddUser("jens", "hemmelig", true, false, false);
            bool changed = true;

            // The same five-character minimum as AddNewUser applies here, so "1234" fails.
            Assert.Equal(new[] { "Adgangskoden skal være på mindst 5 tegn" }, Dialogs.Answer(() => changed = bll.ChangePassword(id, "1234")));
            Assert.False(changed);
            Assert.True(bll.ChangePassword(id, "nyt kodeord"));

            // Only the result is checked here; the message for the old password is ignored.
            Dialogs.Answer(() => changed = Program.SignIn("jens", "hemmelig"));
            Assert.False(changed);
            Assert.True(Program.SignIn("jens", "nyt kodeord"));
        }

        [Fact]
        public void GetAllUsers_shows_rights_as_Ja_Nej_under_captions_and_GetAllAppUsers_only_app_users()
        {
            AddUser("jens", "hemmelig", true, false, false);

            DataTable users = bll.GetAllUsers();
            // The raw boolean rights stay in columns 3 to 5, and three captioned columns at 6 to 8
            // repeat them as Ja or Nej.
            Assert.Equal(new[] { "user_id", "Brugernavn", "Fulde navn", "program_enabled", "app_enabled", "admin", "Adgang til programmet", "Adgang til appen", "Administratorrettigheder" },
                users.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
            // The rows are sorted here, so the test does not depend on the query's order.
            Assert.Equal(new[] { "admin Ja Ja Ja", "jens Ja Nej Nej" }, users.Rows.Cast<DataRow>().Select(row => $"{row[1]} {row[6]} {row[7]} {row[8]}").OrderBy(row => row));

            // Only admin has app access, because jens was added without it.
            Assert.Equal(new[] { "admin" }, bll.GetAllAppUsers().Rows.Cast<DataRow>().Select(row => row[1]));
        }

        [Fact]
        public void EditUserInfo_and_EditUserRights_need_a_chosen_user_and_free_names()
        {
            int id = AddUser("jens", "hemmelig", true, false, false);
            bool edited = true;

            // Each pair is a refused edit and its message; id 0 takes the "choose a user first"
            // path in both methods.
            foreach (var (call, text) in new (Func<bool>, string)[]
            {
                (() => bll.EditUserInfo(0, "jens", "Jens"), "Du skal vælge en bruger før du rediger bruger info"),
                (() => bll.EditUserInfo(id, " ", "Jens"), "Du kan ikke gemme uden et brugernavn"),
                (() => bll.EditUserInfo(id, "jens", " "), "Du kan ikke gemme uden at skrive et navn"),
                (() => bll.EditUserInfo(id, "admin", "Jens"), "Brugernavnet er allerede taget"),
                (() => bll.EditUserRights(0, true, true, true), "Du skal vælge en bruger før du rediger bruger info"),
            })
            {
                Assert.Equal(new[] { text }, Dialogs.Answer(() => edited = call()));
                Assert.False(edited);
            }

            // Saving the user's own unchanged username passes the taken-name check, so only
            // another user's name counts as taken.
            Assert.True(bll.EditUserInfo(id, "jens", "Jens Jensen"));
            Assert.True(bll.EditUserRights(id, false, true, true));
            // Columns 3 to 5 hold booleans, which format as False and True here.
            Assert.Equal("Jens Jensen False True True", string.Join(" ", bll.GetAllUsers().Rows.Cast<DataRow>().Where(row => (string)row[1] == "jens")
                .Select(row => $"{row[2]} {row[3]} {row[4]} {row[5]}")));
        }
    }
}
