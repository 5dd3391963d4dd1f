/*
 * Connects the Windows Forms screens to the DAL. Most public methods check their input, show a
 * Danish MessageBox when they reject it, call one or more DAL methods and return a bool or a
 * DataTable. The add and edit methods for users, equipment models, placements, case numbers and
 * floors share one sequence: reject blank text or an id of 0, run a DAL check whose first cell
 * counts clashing rows, and write only when that count is 0. The list methods append string
 * columns that turn 1/0 flag columns into "Ja"/"Nej" text for display. login fills the static user
 * fields, and AddCaseNumber and AddFloor read them later, so those two record user id 0 until a
 * sign-in succeeds.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Ventilations_rapport
{
    /// <summary>
    /// Has no per-user state of its own, only a DAL instance, the version string and the salt
    /// alphabet. Sign-in state lives in static fields that every BLL instance shares, so a form
    /// that creates a fresh BLL still sees the signed-in user.
    /// </summary>
    class BLL
    {
        /// <summary>
        /// Each BLL instance creates its own DAL, and all database work in this class goes through
        /// that one object.
        /// </summary>
        DAL dal = new DAL();
        /// <summary>
        /// File version of the running assembly, read once per instance. It is passed to the DAL
        /// when a sign-in is logged, a case number is created or a floor is added, so those writes
        /// carry the program version.
        /// </summary>
        string programVersion = FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location ).FileVersion;
        /// <summary>
        /// Alphabet for salt characters: upper and lower case letters, digits, then punctuation and
        /// currency signs, 89 characters in all.
        /// </summary>
        string symbols = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz" +
                        "0123456789!#¤%&/()=-*'-_.:,;@£$€{[]}+";
        /// <summary>
        /// Set only by login, after the access flag in the sign-in result is true. It stays null
        /// until then.
        /// </summary>
        public static string CurrentUsername;
        /// <summary>
        /// Stays 0 until login succeeds. AddCaseNumber and AddFloor pass it to the DAL as the
        /// acting user.
        /// </summary>
        public static int CurrentUserId;
        /// <summary>
        /// Taken from column 2 of the sign-in result. It stays false until a successful login sets
        /// it.
        /// </summary>
        public static bool Admin;
        #region App brugere
        /// <summary>
        /// Returns true only when the DAL insert was called. Checks run in a fixed order and only
        /// the first failure is reported: username not blank, password at least 5 characters, full
        /// name not blank, then the duplicate check. The password length counts raw characters, so
        /// five spaces pass.
        /// </summary>
        public bool AddNewUser(string username, string password, string fullName, bool program, bool app, bool admin)
        {
            if (username.Trim() == "")
            {
                MessageBox.Show("Du skal indtaste et brugernavn");
            }
            else if(password.Length < 5)
            {
                MessageBox.Show("Adgangskoden skal være på mindst 5 tegn");
            }
            else if(fullName.Trim() == "")
            {
                MessageBox.Show("Du skal indtaste brugers fulde navn");
            }
            else
            {
                // The first cell of the check result is the number of users that already have this
                // name. A null table ends the call with false and shows no message.
                if (dal.CheckUsername(username) == null) return false;

                else if (Convert.ToInt32(dal.CheckUsername(username).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Brugernavnet er allerede taget");
                }
                else
                {
                    // The salt is built one random character at a time from the symbols alphabet.
                    string salt = "";

                    using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                    {
                        byte[] buffer = new byte[4];
                        // Each pass appends exactly one character, so the loop runs 50 times and
                        // the salt is always 50 characters long.
                        while (salt.Length < 50)
                        {
                            rng.GetBytes(buffer);
                            // Maps a random 32-bit value into the alphabet. value % (Length - 1)
                            // gives 0 to Length-2, and +1 shifts that to 1 to Length-1. Example:
                            // with 89 symbols, a value of 100 gives 100 % 88 = 12, plus 1 is 13,
                            // which picks 'N'.
                            salt += symbols.Substring(1 + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(symbols.Length - 1)), 1);
                        }
                    }

                    // HMAC-SHA256 keyed with the UTF-8 bytes of a fixed string. Any code that
                    // later checks a password must use the same key and the same
                    // password-then-salt order, or the hashes will not match.
                    using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER")))
                    {
                        // The 32-byte digest becomes a 44-character Base64 string. That string
                        // replaces the typed password before anything reaches the DAL.
                        password = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(password + salt)));
                    }

                    // The salt is stored with the user so the hash can be recomputed later.
                    // GetSalt returns it by username.
                    dal.AddNewUser(username, password, fullName, program, app, admin, salt);
                    MessageBox.Show("Brugeren: " + fullName + " er nu blevet oprettet med brugernavnet: " + username);
                    return true;
                }
            }
            // Reached after any validation message or when the username is taken.
            return false;
        }

        /// <summary>
        /// Returns the DAL table as it comes. Unlike GetAllUsers, no flag columns are converted.
        /// </summary>
        public DataTable GetAllAppUsers()
        {
            return dal.GetAllAppUsers();
        }
        #endregion

        #region Udluftningsrapport brugere
        /// <summary>
        /// Turns the user list into a display table. Three text columns are appended and filled
        /// with "Ja"/"Nej" from the 1/0 flags in columns 3, 4 and 5, then five columns get Danish
        /// headers. The writes to indices 6–8 hit the new columns only when the DAL returns exactly
        /// six columns.
        /// </summary>
        public DataTable GetAllUsers()
        {
            DataTable dataTable = dal.GetAllUsers();
            // A null DAL result is passed on as null before any column changes.
            if (dataTable == null) return null;

            // Columns are added in order, so these three become the last three indices of the
            // table.
            dataTable.Columns.Add("", typeof(string));
            dataTable.Columns.Add("", typeof(string));
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                // Only the value 1 gives "Ja". A 0, or any other number, gives "Nej".
                if (Convert.ToInt32(row[3]) == 1)
                {
                    row[6] = "Ja";
                }
                else
                {
                    row[6] = "Nej";
                }

                if (Convert.ToInt32(row[4]) == 1)
                {
                    row[7] = "Ja";
                }
                else
                {
                    row[7] = "Nej";
                }

                if (Convert.ToInt32(row[5]) == 1)
                {
                    row[8] = "Ja";
                }
                else
                {
                    row[8] = "Nej";
                }
            }

            // Columns 0, 3, 4 and 5 keep the names the DAL gave them. The raw flag columns stay in
            // the table beside their text copies.
            dataTable.Columns[1].ColumnName = "Brugernavn";
            dataTable.Columns[2].ColumnName = "Fulde navn";
            dataTable.Columns[6].ColumnName = "Adgang til programmet";
            dataTable.Columns[7].ColumnName = "Adgang til appen";
            dataTable.Columns[8].ColumnName = "Administratorrettigheder";

            return dataTable;
        }

        /// <summary>
        /// Saves a user's username and full name. Checks run in order: an id other than 0 (0 means
        /// no user chosen), a non-blank username, a non-blank name, then a DAL check given both the
        /// id and the username. The update runs only when that check's first cell is 0.
        /// </summary>
        public bool EditUserInfo(int id, string username, string name)
        {
            if(id == 0)
            {
                MessageBox.Show("Du skal vælge en bruger før du rediger bruger info");
            }
            else if (username.Trim() == "")
            {
                MessageBox.Show("Du kan ikke gemme uden et brugernavn");
            }
            else if (name.Trim() == "")
            {
                MessageBox.Show("Du kan ikke gemme uden at skrive et navn");
            }
            else
            {
                // A null check result returns false without a message. Otherwise the first cell
                // counts the clashes for this username.
                if (dal.UsernameChangeCheck(id, username) == null) return false;

                if (Convert.ToInt32(dal.UsernameChangeCheck(id, username).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Brugernavnet er allerede taget");
                }
                else
                {
                    // Returns true once the DAL call is made. This method does not look at any
                    // outcome of that call.
                    dal.EditUserInfo(id, username, name);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The only guard is id 0. The three rights flags go to the DAL as given, and true comes
        /// back after the call.
        /// </summary>
        public bool EditUserRights(int id, bool program, bool app, bool admin)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en bruger før du rediger bruger info");
            }
            else
            {
                dal.EditUserRights(id, program, app ,admin);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same salt and HMAC steps as AddNewUser, so a changed password hashes the same
        /// way as a new one. A fresh salt is drawn on every call, so setting the same password
        /// again still stores a different hash. There is no id check here, so an id of 0 reaches
        /// the DAL.
        /// </summary>
        public bool ChangePassword(int id, string password)
        {
            // The length is measured on the raw text with no trimming. "abcd" is rejected, and
            // five spaces are accepted.
            if (password.Length < 5)
            {
                MessageBox.Show("Adgangskoden skal være på mindst 5 tegn");
                return false;
            }
        
            string salt = "";

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                // Runs 50 times with one character per pass, as in AddNewUser.
                while (salt.Length < 50)
                {
                    rng.GetBytes(buffer);
                    // Same mapping as AddNewUser, giving indices 1 to Length-1 within the symbol
                    // string.
                    salt += symbols.Substring(1 + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(symbols.Length - 1)), 1);
                }
            }

            // The key and the password-then-salt order must stay identical to AddNewUser.
            // Otherwise new users and users who changed their password would be hashed
            // differently.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER")))
            {
                password = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(password + salt)));
            }

            // The hash and its new salt are written together. A hash stored with an older salt
            // could not be reproduced.
            dal.ChangePassword(id, password, salt);
            return true;
        }
        #endregion

        #region Udsugningsventilator
        /// <summary>
        /// Appends one text column and fills it with "Ja" when column 2 is 1, otherwise "Nej". The
        /// other equipment and placement lists below follow the same shape.
        /// </summary>
        public DataTable GetAllExhaustFan()
        {
            DataTable dataTable = dal.GetAllExhaustFan();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                // The write to index 3 hits the added column only when the DAL table has exactly
                // three columns (0–2).
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Checks run in order: an id other than 0, a non-blank model, then a clash check given
        /// both the id and the model. Only when the check's first cell is 0 is the model renamed
        /// and its active flag saved.
        /// </summary>
        public bool EditExhaustFanInfo(int id, string model, bool active)
        {
            if(id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if(model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null table returns false silently. Otherwise the first cell is the number of
                // clashing models.
                if (dal.ChangeExhaustFanCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeExhaustFanCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditExhaustFanInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rejects blank text and names the check finds already present. The text is trimmed only
        /// for the blank test, so leading or trailing spaces go to the check and the insert
        /// unchanged.
        /// </summary>
        public bool AddExhaustFan(string model)
        {
            if(model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // The first cell of the check result is the number of existing models with this
                // name.
                if (dal.CheckExhaustFan(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckExhaustFan(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddExhaustFan(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Retningsventil
        /// <summary>
        /// Same flag-to-text conversion as GetAllExhaustFan, applied to the valve list.
        /// </summary>
        public DataTable GetAllValve()
        {
            DataTable dataTable = dal.GetAllValve();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Same order as EditExhaustFanInfo: id, blank model, clash count, then the update.
        /// </summary>
        public bool EditValveInfo(int id, string model, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null result returns false without a message. A count above 0 blocks the save.
                if (dal.ChangeValveCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeValveCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditValveInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a valve model when the text is not blank and the check counts no existing match.
        /// </summary>
        public bool AddValve(string model)
        {
            if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // The check and the count read below each call the DAL with the same model text.
                if (dal.CheckValve(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckValve(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddValve(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Friskluft
        /// <summary>
        /// Converts column 2's 1/0 flag into "Ja"/"Nej" in an appended column at index 3.
        /// </summary>
        public DataTable GetAllFreshAirValve()
        {
            DataTable dataTable = dal.GetAllFreshAirValve();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Renames a fresh-air valve and sets its active flag only after the id, blank-name and
        /// clash checks pass.
        /// </summary>
        public bool EditFreshAirValveInfo(int id, string model, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null result returns false silently. Otherwise the first cell counts clashes.
                if (dal.ChangeFreshAirValveCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeFreshAirValveCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditFreshAirValveInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts a fresh-air valve model only when the clash count for the untrimmed text is 0.
        /// </summary>
        public bool AddFreshAirValve(string model)
        {
            if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                if (dal.CheckFreshAirValve(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckFreshAirValve(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddFreshAirValve(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Styrings placering
        /// <summary>
        /// Same display conversion for placements: the flag in column 2 becomes text in the added
        /// column.
        /// </summary>
        public DataTable GetAllManagementPlacement()
        {
            DataTable dataTable = dal.GetAllManagementPlacement();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// The same edit sequence applied to a location name instead of a model name.
        /// </summary>
        public bool EditManagementPlacementInfo(int id, string location, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en placering før du redigere den");
            }
            else if (location.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et navnet på placeringen før du gemmer");
            }
            else
            {
                // A null result returns false. A positive first cell means another placement
                // already uses this name.
                if (dal.ChangeManagementPlacementCheck(id, location) == null) return false;

                else if (Convert.ToInt32(dal.ChangeManagementPlacementCheck(id, location).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Den placering findes allerede");
                }
                else
                {
                    dal.EditManagementPlacementInfo(id, location, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rejects a blank location or one the check already counts, then inserts it as typed.
        /// </summary>
        public bool AddManagementPlacement(string location)
        {
            if (location.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et navnet på placeringen før du gemmer");
            }
            else
            {
                if (dal.CheckManagementPlacement(location) == null) return false;

                else if (Convert.ToInt32(dal.CheckManagementPlacement(location).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Den placering findes allerede");
                }
                else
                {
                    dal.AddManagementPlacement(location);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Installations placering
        /// <summary>
        /// Same flag-to-text conversion, applied to installation placements.
        /// </summary>
        public DataTable GetAllInstallationPlacement()
        {
            DataTable dataTable = dal.GetAllInstallationPlacement();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// The id must not be 0, the location must not be blank, and the clash count must be 0
        /// before the DAL update.
        /// </summary>
        public bool EditInstallationPlacementInfo(int id, string location, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en placering før du redigere den");
            }
            else if (location.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et navnet på placeringen før du gemmer");
            }
            else
            {
                // A null result returns false with no message.
                if (dal.ChangeInstallationPlacementCheck(id, location) == null) return false;

                else if (Convert.ToInt32(dal.ChangeInstallationPlacementCheck(id, location).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Den placering findes allerede");
                }
                else
                {
                    dal.EditInstallationPlacementInfo(id, location, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The insert receives the location untrimmed. Only the blank test uses Trim.
        /// </summary>
        public bool AddInstallationPlacement(string location)
        {
            if (location.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et navnet på placeringen før du gemmer");
            }
            else
            {
                if (dal.CheckInstallationPlacement(location) == null) return false;

                else if (Convert.ToInt32(dal.CheckInstallationPlacement(location).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Den placering findes allerede");
                }
                else
                {
                    dal.AddInstallationPlacement(location);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Styring
        /// <summary>
        /// Appends a text column driven by column 2's 1/0 flag, as the other model lists do.
        /// </summary>
        public DataTable GetAllManagement()
        {
            DataTable dataTable = dal.GetAllManagement();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// The same edit sequence: id, blank model, clash count, then the update with the active
        /// flag.
        /// </summary>
        public bool EditManagementInfo(int id, string model, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null result returns false silently.
                if (dal.ChangeManagementCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeManagementCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditManagementInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a model when it is not blank and not already counted by the check.
        /// </summary>
        public bool AddManagement(string model)
        {
            if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                if (dal.CheckManagement(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckManagement(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddManagement(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Installation
        /// <summary>
        /// Converts the installation list's column 2 flag into "Ja"/"Nej" text.
        /// </summary>
        public DataTable GetAllInstallation()
        {
            DataTable dataTable = dal.GetAllInstallation();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Saves a new model name and active flag once the id, text and clash checks pass.
        /// </summary>
        public bool EditInstallationInfo(int id, string model, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null result returns false. A positive first cell blocks the save.
                if (dal.ChangeInstallationCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeInstallationCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditInstallationInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds an installation model when the check's first cell is 0.
        /// </summary>
        public bool AddInstallation(string model)
        {
            if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                if (dal.CheckInstallation(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckInstallation(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddInstallation(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Målinger
        /// <summary>
        /// Converts the measuring instrument list's column 2 flag into "Ja"/"Nej" text at index 3.
        /// </summary>
        public DataTable GetAllMeasuringInstrument()
        {
            DataTable dataTable = dal.GetAllMeasuringInstrument();
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// The same edit sequence as the other model tables, for measuring instruments.
        /// </summary>
        public bool EditMeasuringInstrumentInfo(int id, string model, bool active)
        {
            if (id == 0)
            {
                MessageBox.Show("Du skal vælge en model før du redigere den");
            }
            else if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                // A null result returns false without a message.
                if (dal.ChangeMeasuringInstrumentCheck(id, model) == null) return false;

                else if (Convert.ToInt32(dal.ChangeMeasuringInstrumentCheck(id, model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.EditMeasuringInstrumentInfo(id, model, active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a measuring instrument model when the text is not blank and has no clash.
        /// </summary>
        public bool AddMeasuringInstrument(string model)
        {
            if (model.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et modelnavn før du gemmer");
            }
            else
            {
                if (dal.CheckMeasuringInstrument(model) == null) return false;

                else if (Convert.ToInt32(dal.CheckMeasuringInstrument(model).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Der er allerede en model med det navn");
                }
                else
                {
                    dal.AddMeasuringInstrument(model);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Rapporter
        /// <summary>
        /// Passes the search text to the DAL unchanged. Any filtering happens there.
        /// </summary>
        public DataTable GetAllReportNumbers(string search)
        {
            return dal.GetAllReportNumbers(search);
        }

        /// <summary>
        /// Appends one text column and fills it from the 1/0 flag in column 3. The writes go to
        /// index 5, which is the added column only when the DAL returns five columns (0–4).
        /// </summary>
        public DataTable GetAllReport(string caseNumber)
        {
            DataTable dataTable = dal.GetAllReport(caseNumber);
            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[3]) == 1)
                {
                    row[5] = "Ja";
                }
                else
                {
                    row[5] = "Nej";
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Passes the case id and the date range straight to the DAL.
        /// </summary>
        public DataTable GetReportInfo(int caseId, DateTime from, DateTime to)
        {
            return dal.GetReportInfo(caseId, from, to);
        }
        #endregion

        #region Tilladelse
        /// <summary>
        /// Reads the first cell of the first row as a bool. Convert.ToBoolean treats a nonzero
        /// number or a true bool as true.
        /// </summary>
        public bool CheckIfLicenseIsActive()
        {
            return Convert.ToBoolean(dal.CheckIfLicenseIsActive().Rows[0][0]);
        }
        #endregion

        #region Udluftningsrapporter
        public DataTable GetAllReportInfo(int caseId)
        {
            return dal.GetAllReportInfo(caseId);
        }

        /// <summary>
        /// Returns 0 when the DAL gives null, otherwise the count in the first cell. A failed query
        /// and a case with no rows therefore look the same to callers.
        /// </summary>
        public int GetReportRowCount(int caseId)
        {
            DataTable dataTable = dal.GetReportRowCount(caseId);
            if (dataTable == null) return 0;

            return Convert.ToInt32(dataTable.Rows[0][0]);
        }

        public DataTable GetInfoId(int caseId)
        {
            return dal.GetInfoId(caseId);
        }

        /// <summary>
        /// Only the first two columns get headers, the case number and the date. A null result is
        /// passed on as null.
        /// </summary>
        public DataTable GetCaseRowData(int caseId)
        {
            DataTable dataTable = dal.GetCaseRowData(caseId);
            if (dataTable == null) return null;

            dataTable.Columns[0].ColumnName = "Sags Nr.";
            dataTable.Columns[1].ColumnName = "Dato";
            return dataTable;
        }
        #endregion

        #region Log ind/ Lav sag nr/ Ændr aktive bruger
        /// <summary>
        /// Column 1 of the result is the access flag that decides whether sign-in is allowed, and
        /// CurrentUsername is the user name that signed in. The static user fields are
        /// set before LogLogin runs, so they stay set even if logging the sign-in fails and this
        /// method returns false.
        /// </summary>
        public bool login(string username, string password)
        {
            DataTable dataTable = dal.login(username, password);

            // A null table returns false with no message. An empty table means the name and
            // password matched no account.
            if (dataTable == null) return false;

            if (dataTable.Rows.Count > 0)
            {
                if (Convert.ToBoolean( dataTable.Rows[0][1]) == false)
                {
                    MessageBox.Show("Denne konto har ikke tilladelse til at logge ind i det her program");
                }
                else
                {
                    // Column 0 of the sign-in result is the user id and column 2 the admin flag.
                    CurrentUserId = Convert.ToInt32(dataTable.Rows[0][0]);
                    CurrentUsername = username;
                    Admin = Convert.ToBoolean(dataTable.Rows[0][2]);

                    // The DAL result of logging this sign-in with the program version becomes
                    // login's return value.
                    return dal.LogLogin(programVersion, CurrentUserId);
                }
            }
            else
            {
                // The same message covers both an unknown username and a wrong password.
                MessageBox.Show("Brugernavnet eller adgangskoden var forkert");
            }
            return false;
        }

        /// <summary>
        /// Returns the DAL table for this username unchanged.
        /// </summary>
        public DataTable GetSalt(string username)
        {
            return dal.GetSalt(username);
        }

        /// <summary>
        /// Creates a case number after rejecting blank text and numbers the check already counts.
        /// Three extra values go to the DAL: the signed-in CurrentUserId, the caller's caseUserId
        /// and programVersion. CurrentUserId is 0 unless login has succeeded.
        /// </summary>
        public bool AddCaseNumber(string caseNumber, string address, int caseUserId)
        {
            if (caseNumber.Trim() == "")
            {
                MessageBox.Show("Du skal skrive et sagsnummer før du gemmer");
            }
            else
            {
                // A null check result returns false without a message.
                if (dal.CheckCaseNumber(caseNumber) == null) return false;

                else if (Convert.ToInt32(dal.CheckCaseNumber(caseNumber).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Det sagsnummer er allerede i databasen");
                }
                else
                {
                    dal.AddCaseNumber(caseNumber, address, CurrentUserId, programVersion, caseUserId);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the DAL's result directly, with no checks here.
        /// </summary>
        public bool ChangeActiveUser(int caseId, int newUserId)
        {
            return dal.ChangeActiveUser(caseId, newUserId);
        }
        #endregion

        #region Sale
        /// <summary>
        /// A null DAL result is passed on. Otherwise column 2's 1/0 flag becomes "Ja"/"Nej" in the
        /// added column.
        /// </summary>
        public DataTable GetAllFloors(int caseId)
        {
            DataTable dataTable = dal.GetAllFloors(caseId );
            if (dataTable == null) return null;

            dataTable.Columns.Add("", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                if (Convert.ToInt32(row[2]) == 1)
                {
                    row[3] = "Ja";
                }
                else
                {
                    row[3] = "Nej";
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Checks run in order: a chosen case, a non-blank name, the duplicate check, then the '*'
        /// rule. So a taken name that contains '*' is reported as taken.
        /// </summary>
        public bool AddFloor(int caseId, string floor)
        {
            // Strips leading spaces one at a time. Trailing spaces are kept, so "  2. sal "
            // becomes "2. sal ", and that text is what the check and the insert receive.
            while (floor.Length > 0 && floor.Substring(0,1) == " ")
                floor = floor.Substring(1, floor.Length - 1);

            if (caseId == 0)
            {
                MessageBox.Show("Du skal vælge et sagsnr. før du kan tilføje en ny sal");
            }
            else if (floor.Trim() == "")
            {
                MessageBox.Show("Du skal skrive navnet på salen før du gemmer");
            }
            else
            {
                // A null check result returns false without a message.
                if (dal.CheckFloor(caseId, floor) == null)
                    return false;
                
                else if (Convert.ToInt32(dal.CheckFloor(caseId, floor).Rows[0][0]) > 0)
                {
                    MessageBox.Show("Den sal er allerede blevet tilføjet");
                }
                else if (Regex.Matches(floor, "[*]").Count > 0)
                {
                    // The pattern "[*]" is a character class that matches a literal asterisk, so a
                    // '*' anywhere in the name is refused.
                    MessageBox.Show("Der må ikke bruges * i sal navn");
                }
                else
                {
                    // Saves the signed-in user id and the program version along with the new
                    // floor.
                    dal.AddFloor(caseId, floor, CurrentUserId, programVersion);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the DAL result for this floor id, with no checks here.
        /// </summary>
        public bool EditFloor(int floorId)
        {
            return dal.EditFloor(floorId);
        }

        /// <summary>
        /// Sends the name straight to the DAL, without the trimming, duplicate or '*' checks that
        /// AddFloor applies.
        /// </summary>
        public bool EditFloorName(string floorName, int floorId)
        {
            return dal.EditFloorName(floorName, floorId);
        }

        /// <summary>
        /// Deletes only after Yes to two warning dialogs in a row. A No to either, or a false
        /// result from the DAL, returns false.
        /// </summary>
        public bool DeleteFloor(int floorId, string floorName, string caseNumber)
        {
            if (MessageBox.Show("Er du sikker på at du vil slette salen: " + floorName + " fra sagsnummer: " + caseNumber, 
                    "Advarsel", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
            {
                if (MessageBox.Show("Er du helt sikker på at du vil slette salen: " + floorName + " fra sagsnummer: " + caseNumber,
                    "Advarsel", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    if (dal.DeleteFloor(floorId)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the case id to the DAL with no checks.
        /// </summary>
        public void EnabledAllFloors(int caseId)
        {
            dal.EnabledAllFloors(caseId);
        }
        #endregion

        #region Qr koder/ Sagsnummer
        /// <summary>
        /// Shows a confirmation only when the DAL reports success. A failure shows nothing here.
        /// </summary>
        public void UpdateQrCode(byte[] qrCode, string versionNumber, string patchNotes)
        {
            if (dal.UpdateQrCode(qrCode, versionNumber, patchNotes))
                MessageBox.Show("Den nye qr kode er nu blevet gemt");
        }

        /// <summary>
        /// Returns the DAL table unchanged.
        /// </summary>
        public DataTable GetQrCode()
        {
            return dal.GetQrCode();
        }

        /// <summary>
        /// Passes the active flag to the DAL as given, for either direction.
        /// </summary>
        public void EnableDisableCaseNumber(int caseId, bool active)
        {
            dal.EnableDisableCaseNumber(caseId, active);
        }

        /// <summary>
        /// Passes the case id and both dates through unchanged.
        /// </summary>
        public DataTable GetCaseWithDate(int caseId, DateTime from, DateTime to)
        {
            return dal.GetCaseWithDate(caseId, from, to);
        }
        #endregion

        #region Opdatering
        /// <summary>
        /// Returns the DAL table unchanged.
        /// </summary>
        public DataTable GetVersionNeeded()
        {
            return dal.GetVersionNeeded();
        }
        #endregion

        /// <summary>
        /// Returns whatever text the DAL produces.
        /// </summary>
        public string FixFloorNames()
        {
            return dal.FixFloorNames();
        }

        /// <summary>
        /// Asks before starting. On failure it offers a retry by calling itself, so it repeats
        /// until the backup succeeds or the user answers No, and each retry adds a nested call.
        /// </summary>
        public void backup()
        {
            if (MessageBox.Show("Vil du gerne lave en backup af database?", "Backup", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                if (dal.backup())
                    MessageBox.Show("Backuppen er nu blevet gemt");
                else
                    if (MessageBox.Show("Noget gik galt da vi prøvet at gemme databasen, vil du prøve igen?", "Fejl", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    backup();
            }
        }

        /// <summary>
        /// Runs the same DAL backup with no dialogs and returns its result.
        /// </summary>
        public bool UpdateBackup()
        {
            return dal.backup();
        }
    }
}
