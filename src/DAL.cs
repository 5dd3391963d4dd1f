/*
 * Runs the program's database work against MySQL: each public method builds a parameterized
 * MySqlCommand for one table or join and passes it to Query, which returns a filled DataTable, or
 * to NonQuery, which executes it and returns a bool. Both helpers open a fresh connection from
 * connectionString for the single call and close it afterwards, so no connection or transaction
 * carries over between calls. On any exception they show message boxes and return null or false
 * instead of throwing. Lookup tables (fan, valve, placement, management, installation and
 * instrument types) each get a matching set of count, add, edit and list methods. Beyond those,
 * the class handles users, cases and their floors, report reads, QR code data and a mysqldump
 * backup.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace Ventilations_rapport
{
    /// <summary>
    /// Keeps no state beyond the connection string, so callers can create instances freely; each
    /// method opens and closes its own connection.
    /// </summary>
    class DAL
    {
        /// <summary>
        /// Read once when the instance is created and reused by Query, NonQuery and backup; backup
        /// also parses it with MySqlConnectionStringBuilder to get the user, password, server and
        /// database.
        /// </summary>
        private readonly String connectionString = Properties.Settings.Default["connectionString"].ToString();

        /// <summary>
        /// Returns one row with one count column; a count above 0 means the username is already
        /// taken, and an empty-result case cannot occur because COUNT always yields a row. Query
        /// gives null instead if the database call fails.
        /// </summary>
        public DataTable CheckUsername(String username)
        {
            var sqlCommand = new MySqlCommand("select COUNT(user_id) from user where username = @username");
            sqlCommand.Parameters.AddWithValue("@username", username);

            return Query(sqlCommand);
        }

        /// <summary>
        /// New users are always created with the given flags; the password and salt values are
        /// stored exactly as passed, so login and GetSalt must be given values produced the same
        /// way.
        /// </summary>
        public bool AddNewUser(String username, String password, String fullName, bool program, bool app, bool admin, String salt)
        {
            var sqlCommand = new MySqlCommand("insert into user(username, new_password, full_name, program_enabled, app_enabled, admin, salt) values(@username, @password, @fullName, @program, @app, @admin, @salt)");
            sqlCommand.Parameters.AddWithValue("@username", username);
            sqlCommand.Parameters.AddWithValue("@password", password);
            sqlCommand.Parameters.AddWithValue("@fullName", fullName);
            sqlCommand.Parameters.AddWithValue("@program", program);
            sqlCommand.Parameters.AddWithValue("@app", app);
            sqlCommand.Parameters.AddWithValue("@admin", admin);
            sqlCommand.Parameters.AddWithValue("@salt", salt);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Affects only the row with this user_id; if no row matches, NonQuery still returns true
        /// because the affected-row count is not checked.
        /// </summary>
        public bool EditUserInfo(int id, String username, String name)
        {
            var sqlCommand = new MySqlCommand("update user set username = @username, full_name = @name where user_id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@username", username);
            sqlCommand.Parameters.AddWithValue("@name", name);

            return NonQuery(sqlCommand);
        }

        public bool EditUserRights(int id, bool program, bool app, bool admin)
        {
            var sqlCommand = new MySqlCommand("update user set program_enabled = @program, app_enabled = @app, admin = @admin where user_id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@program", program);
            sqlCommand.Parameters.AddWithValue("@app", app);
            sqlCommand.Parameters.AddWithValue("@admin", admin);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllUsers()
        {
            // Sorting on program_enabled desc puts users with the program flag set before those
            // without it; within each group the order is not fixed.
            var sqlCommand = new MySqlCommand("select user_id, username, full_name, program_enabled, app_enabled, admin from user order by program_enabled desc");
            return Query(sqlCommand);
        }

        public DataTable GetAllAppUsers()
        {
            // Only users with app_enabled set; username desc gives reverse alphabetical order.
            var sqlCommand = new MySqlCommand("select user_id, username, full_name from user where app_enabled = true order by username desc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Counts other users with the wanted name, leaving out the user being edited, so keeping
        /// one's own name gives 0. Example: user 5 named "anna" renamed to "anna" finds no other
        /// row and gives 0, while renaming to a name held by user 7 gives 1.
        /// </summary>
        public DataTable UsernameChangeCheck(int id, String username)
        {
            var sqlCommand = new MySqlCommand("select COUNT(user_id) from user where username = @username and user_id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@username", username);

            return Query(sqlCommand);
        }

        /// <summary>
        /// Replaces the stored password value and salt together, so a later GetSalt and login see a
        /// matching pair.
        /// </summary>
        public bool ChangePassword(int id, String password, String salt)
        {
            var sqlCommand = new MySqlCommand("update user set new_password = @password, salt = @salt where user_id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@password", password);
            sqlCommand.Parameters.AddWithValue("@salt", salt);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Rename check: counts rows with this type name other than the row being edited, so a
        /// result of 0 means the new name is free. The same pattern is used by each Change...Check
        /// method below.
        /// </summary>
        public DataTable ChangeExhaustFanCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from exhaust_fan_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        /// <summary>
        /// Add check: counts every row with this type name, so anything above 0 means the name
        /// already exists. The same pattern is used by each Check method for the other lookup
        /// tables.
        /// </summary>
        public DataTable CheckExhaustFan(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from exhaust_fan_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        /// <summary>
        /// New lookup rows always start enabled; nothing here stops duplicates, so callers run the
        /// matching Check method first.
        /// </summary>
        public bool AddExhaustFan(string model)
        {
            var sqlCommand =
                new MySqlCommand("insert into exhaust_fan_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Rename and enable or disable in one statement; disabled rows are kept rather than
        /// deleted.
        /// </summary>
        public bool EditExhaustFanInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update exhaust_fan_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllExhaustFan()
        {
            // enabled desc lists active rows before disabled ones, and type asc sorts
            // alphabetically inside each group; the other GetAll lookup methods use the same
            // ordering.
            var sqlCommand = new MySqlCommand("select * from exhaust_fan_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        public DataTable ChangeValveCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from valve_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public DataTable CheckValve(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from valve_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public bool AddValve(string model)
        {
            var sqlCommand =
                new MySqlCommand("insert into valve_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        public bool EditValveInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update valve_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllValve()
        {
            var sqlCommand = new MySqlCommand("select * from valve_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Fresh air valve types are a separate table from valve_type, with their own checks.
        /// </summary>
        public DataTable ChangeFreshAirValveCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from fresh_air_valve_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public DataTable CheckFreshAirValve(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from fresh_air_valve_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public bool AddFreshAirValve(string model)
        {
            var sqlCommand =
                new MySqlCommand("insert into fresh_air_valve_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        public bool EditFreshAirValveInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update fresh_air_valve_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllFreshAirValve()
        {
            var sqlCommand = new MySqlCommand("select * from fresh_air_valve_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Placement tables use a location column instead of type, but follow the same count, add,
        /// edit and list pattern.
        /// </summary>
        public DataTable ChangeManagementPlacementCheck(int id, String placement)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from management_placement where location = @placement and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return Query(sqlCommand);
        }

        public DataTable CheckManagementPlacement(String placement)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from management_placement where location = @placement");
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return Query(sqlCommand);
        }

        public bool AddManagementPlacement(string placement)
        {
            var sqlCommand = new MySqlCommand("insert into management_placement(location, enabled) values(@placement, true)");
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return NonQuery(sqlCommand);
        }

        public bool EditManagementPlacementInfo(int id, String placement, bool active)
        {
            var sqlCommand = new MySqlCommand("update management_placement set location = @placement, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@placement", placement);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }
        public DataTable GetAllManagementPlacement()
        {
            var sqlCommand = new MySqlCommand("select * from management_placement order by enabled desc, location asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Same pattern as the management placement methods, but for installation_placement.
        /// </summary>
        public DataTable ChangeInstallationPlacementCheck(int id, String placement)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from installation_placement where location = @placement and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return Query(sqlCommand);
        }

        public DataTable CheckInstallationPlacement(String placement)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from installation_placement where location = @placement");
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return Query(sqlCommand);
        }

        public bool AddInstallationPlacement(string placement)
        {
            var sqlCommand = new MySqlCommand("insert into installation_placement(location, enabled) values(@placement, true)");
            sqlCommand.Parameters.AddWithValue("@placement", placement);

            return NonQuery(sqlCommand);
        }

        public bool EditInstallationPlacementInfo(int id, String placement, bool active)
        {
            var sqlCommand = new MySqlCommand("update installation_placement set location = @placement, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@placement", placement);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }
        public DataTable GetAllInstallationPlacement()
        {
            var sqlCommand = new MySqlCommand("select * from installation_placement order by enabled desc, location asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Same pattern as the other type tables, but for management_type.
        /// </summary>
        public DataTable ChangeManagementCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from management_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public DataTable CheckManagement(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from management_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public bool AddManagement(string model)
        {
            var sqlCommand = new MySqlCommand("insert into management_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        public bool EditManagementInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update management_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllManagement()
        {
            var sqlCommand = new MySqlCommand("select * from management_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Same pattern as the other type tables, but for installation_type.
        /// </summary>
        public DataTable ChangeInstallationCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from installation_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public DataTable CheckInstallation(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from installation_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public bool AddInstallation(string model)
        {
            var sqlCommand = new MySqlCommand("insert into installation_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        public bool EditInstallationInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update installation_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllInstallation()
        {
            var sqlCommand = new MySqlCommand("select * from installation_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Same pattern as the other type tables, but for measuring_instrument_type.
        /// </summary>
        public DataTable ChangeMeasuringInstrumentCheck(int id, String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from measuring_instrument_type where type = @model and id != @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public DataTable CheckMeasuringInstrument(String model)
        {
            var sqlCommand = new MySqlCommand("select COUNT(id) from measuring_instrument_type where type = @model");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return Query(sqlCommand);
        }

        public bool AddMeasuringInstrument(string model)
        {
            var sqlCommand =
                new MySqlCommand("insert into measuring_instrument_type(type, enabled) values(@model, true)");
            sqlCommand.Parameters.AddWithValue("@model", model);

            return NonQuery(sqlCommand);
        }

        public bool EditMeasuringInstrumentInfo(int id, String model, bool active)
        {
            var sqlCommand = new MySqlCommand("update measuring_instrument_type set type = @model, enabled = @active where id = @id");
            sqlCommand.Parameters.AddWithValue("@id", id);
            sqlCommand.Parameters.AddWithValue("@model", model);
            sqlCommand.Parameters.AddWithValue("@active", active);

            return NonQuery(sqlCommand);
        }

        public DataTable GetAllMeasuringInstrument()
        {
            var sqlCommand = new MySqlCommand("select * from measuring_instrument_type order by enabled desc, type asc");
            return Query(sqlCommand);
        }

        /// <summary>
        /// The search text is wrapped in % on both sides, so any case number containing it matches
        /// and an empty string matches every case; % or _ typed by the user also act as LIKE
        /// wildcards. Multiplying case_number by 1 makes MySQL sort it as a number, so "10" comes
        /// before "9" in descending order, and enabled cases come first.
        /// </summary>
        public DataTable GetAllReport(String caseNumber)
        {
            var sqlCommand = new MySqlCommand("select case_id, case_number, address, enabled, active_user_id from case_number where case_number like @case order by enabled desc, (case_number * 1) desc");
            sqlCommand.Parameters.AddWithValue("@case", "%" + caseNumber + "%");

            return Query(sqlCommand);
        }

        /// <summary>
        /// Same substring search as GetAllReport but sorted as text, so descending order puts "9"
        /// before "10", and disabled cases are not separated out.
        /// </summary>
        public DataTable GetAllReportNumbers(String search)
        {
            var sqlCommand =
                new MySqlCommand("select case_id, case_number, address from case_number where case_number like @case order by case_number desc");
            sqlCommand.Parameters.AddWithValue("@case", "%" + search + "%");

            return Query(sqlCommand);
        }

        /// <summary>
        /// Reads the license flag from every global_settings row; the caller decides which row to
        /// use.
        /// </summary>
        public DataTable CheckIfLicenseIsActive()
        {
            var sqlCommand = new MySqlCommand("select license_active from global_settings");

            return Query(sqlCommand);
        }

        /// <summary>
        /// Both date bounds are inclusive. Every lookup is a left join, so an inspection whose
        /// type, placement, instrument or user id has no match still appears, with null in that
        /// column. The inspection date comes back as a dd-mm-yyyy string in an unnamed column, so
        /// readers must use column positions.
        /// </summary>
        public DataTable GetReportInfo(int caseId, DateTime from, DateTime to)
        {
            var sqlCommand = new MySqlCommand("select case_info.info_id, case_number.case_number, case_number.address, DATE_FORMAT(inspection_date, '%d-%m-%Y'), installation_type.type, installation_placement.location, management_type.type, management_placement.location, case_info.ceiling_access, measuring_instrument_type.type, case_info.wind_speed, case_info.temperature, user.full_name from case_info left join installation_type on installation_type_id = installation_type.id left join installation_placement on installation_placement_id = installation_placement.id left join management_type on management_type_id = management_type.id left join management_placement on management_placement_id = management_placement.id left join measuring_instrument_type on measuring_instrument_type_id = measuring_instrument_type.id left join user on case_info.user_id = user.user_id left join case_number on case_info.case_id = case_number.case_id where case_number.case_id = @id and @from <= inspection_date and @to >= inspection_date");
            sqlCommand.Parameters.AddWithValue("@id", caseId);
            sqlCommand.Parameters.AddWithValue("@from", from);
            sqlCommand.Parameters.AddWithValue("@to", to);

            return Query(sqlCommand);
        }

        /// <summary>
        /// Returns one row per case_row entry, ordered numerically by floor. The valve_type table
        /// is joined twice under the aliases valve1 and valve2, and fresh_air_valve_type joins as
        /// valve3; left joins keep rows whose type id has no match, with a null type. not_home is
        /// formatted as hh:mm:ss and inspection_date as dd-mm-yyyy, both as text.
        /// </summary>
        public DataTable GetAllReportInfo(int caseId)
        {
            var sqlCommand = new MySqlCommand("SELECT floor, DATE_FORMAT(not_home, '%T'), exhaust_fan_type.type, " +
                                              "kitchen_base_pressure, kitchen_base_m3h, kitchen_base_setting, " +
                                              "kitchen_forced_pressure, kitchen_forced_m3h, kitchen_forced_setting, kitchen_leaky_faucet, valve1.type, " +
                                              "bathroom_base_pressure, bathroom_base_m3h, bathroom_base_setting, " +
                                              "bathroom_forced_pressure, bathroom_forced_m3h, bathroom_forced_setting, bathroom_leaky_faucet, bathroom_toilet_run, bathroom_mold, valve2.type, " +
                                              "guest_bathroom_base_pressure, guest_bathroom_base_m3h, guest_bathroom_base_setting, " +
                                              "guest_bathroom_forced_pressure, guest_bathroom_forced_m3h, guest_bathroom_forced_setting, guest_bathroom_leaky_faucet, guest_bathroom_toilet_run, valve3.type, " +
                                              "fresh_air_intake_valve_str, fresh_air_intake_valve_amount, notes, got_key, DATE_FORMAT(inspection_date, '%d-%m-%Y') FROM case_row " +
                                              "LEFT JOIN exhaust_fan_type ON kitchen_exhaust_fan_type_id = exhaust_fan_type.id " +
                                              "LEFT JOIN valve_type valve1 ON bathroom_valve_type_id = valve1.id " +
                                              "LEFT JOIN valve_type valve2 ON guest_bathroom_valve_type_id = valve2.id " +
                                              "LEFT JOIN fresh_air_valve_type valve3 ON fresh_air_intake_valve_type_id = valve3.id " +
                                              "WHERE case_id = @id order by floor * 1");
            sqlCommand.Parameters.AddWithValue("@id", caseId);

            return Query(sqlCommand);
        }

        public DataTable GetInfoId(int caseId)
        {
            var sqlCommand = new MySqlCommand("select info_id from case_info where case_id = @id");
            sqlCommand.Parameters.AddWithValue("@id", caseId);

            return Query(sqlCommand);
        }

        /// <summary>
        /// The subquery repeats the case number on every case_info row of the case, next to each
        /// row's raw inspection_date.
        /// </summary>
        public DataTable GetCaseRowData(int caseId)
        {
            var sqlCommand = new MySqlCommand("select (select case_number from case_number where case_id = @caseId), inspection_date from case_info where case_id = @caseId");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);

            return Query(sqlCommand);
        }

        public DataTable GetReportRowCount(int caseId)
        {
            var sqlCommand = new MySqlCommand("select count(info_id) from case_row where case_id = @caseId order by floor");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);

            return Query(sqlCommand);
        }

        /// <summary>
        /// A match needs both the username and the exact stored password value; an empty table
        /// means no match, and null means the query failed.
        /// </summary>
        public DataTable login(String username,String password)
        {
            var sqlCommand = new MySqlCommand("select user_id, program_enabled, admin from user where username = @username and new_password = @password");
            sqlCommand.Parameters.AddWithValue("@username", username);
            sqlCommand.Parameters.AddWithValue("@password", password);
            return Query(sqlCommand);
        }

        public bool LogLogin(string programVersion, int userId)
        {
            // now() is evaluated by the database server, so the login time uses the server clock,
            // not the client clock.
            var sqlCommand = new MySqlCommand("update user set program_version = @program_version, program_login_datetime = now() where user_id = @user_id");
            sqlCommand.Parameters.AddWithValue("@program_version", programVersion);
            sqlCommand.Parameters.AddWithValue("@user_id", userId);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// An empty table means the username does not exist; duplicate usernames would return
        /// several salts.
        /// </summary>
        public DataTable GetSalt(String username)
        {
            var sqlCommand = new MySqlCommand("select salt from user where username = @username");
            sqlCommand.Parameters.AddWithValue("@username", username);
            return Query(sqlCommand);
        }

        public DataTable CheckCaseNumber(string caseNumber)
        {
            var sqlCommand = new MySqlCommand("select COUNT(case_id) from case_number where case_number = @caseNumber");
            sqlCommand.Parameters.AddWithValue("@caseNumber", caseNumber);

            return Query(sqlCommand);
        }

        /// <summary>
        /// caseUserId is written to both original_user_id and active_user_id; ChangeActiveUser
        /// later changes only the active one, so the original assignment is kept.
        /// </summary>
        public bool AddCaseNumber(string caseNumber, string address, int createrId, string programVersion,
            int caseUserId)
        {
            var sqlCommand =
                new MySqlCommand("insert into case_number(case_number, address, enabled, creater_id, program_version, created_time, original_user_id, active_user_id) " +
                                 "values(@caseNumber, @address, true, @creater_id, @program_version, now(), @original_user, @active_user)");
            sqlCommand.Parameters.AddWithValue("@caseNumber", caseNumber);
            sqlCommand.Parameters.AddWithValue("@address", address);
            sqlCommand.Parameters.AddWithValue("@creater_id", createrId);
            sqlCommand.Parameters.AddWithValue("@program_version", programVersion);
            sqlCommand.Parameters.AddWithValue("@original_user", caseUserId);
            sqlCommand.Parameters.AddWithValue("@active_user", caseUserId);

            return NonQuery(sqlCommand);
        }

        public bool ChangeActiveUser(int caseId, int newUserId)
        {
            var sqlCommand = new MySqlCommand("update case_number set active_user_id = @newUserId where case_id = @caseId");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);
            sqlCommand.Parameters.AddWithValue("@newUserId", newUserId);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// floor_name * 1 sorts names numerically, so floor "10" comes after floor "2"; names with
        /// no leading digits convert to 0 and sort first.
        /// </summary>
        public DataTable GetAllFloors(int caseId)
        {
            var sqlCommand = new MySqlCommand("select floor_id, floor_name, enabled from floor where case_id = @caseId order by floor_name * 1");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);

            return Query(sqlCommand);
        }

        /// <summary>
        /// Compares the name exactly, so a copy with a leading space would not match; FixFloorNames
        /// removes such spaces.
        /// </summary>
        public DataTable CheckFloor(int caseId, string floor)
        {
            var sqlCommand = new MySqlCommand("select count(floor_id) from floor where case_id = @caseId and floor_name = @floor");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);
            sqlCommand.Parameters.AddWithValue("@floor", floor);

            return Query(sqlCommand);
        }

        public bool AddFloor(int caseId, string floor, int userId, string programVersion)
        {
            var sqlCommand =
                new MySqlCommand("insert into floor(case_id, floor_name, enabled, creater_id, created_time, program_version) " +
                                 "values(@caseId, @floor, true, @userId, now(), @programVersion)");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);
            sqlCommand.Parameters.AddWithValue("@floor", floor);
            sqlCommand.Parameters.AddWithValue("@userId", userId);
            sqlCommand.Parameters.AddWithValue("@programVersion", programVersion);

            return NonQuery(sqlCommand);
        }

        public bool EditFloorName(String floorName, int floorId)
        {
            var sqlCommand = new MySqlCommand("update floor set floor_name = @name where floor_Id = @floorId");
            sqlCommand.Parameters.AddWithValue("@name", floorName);
            sqlCommand.Parameters.AddWithValue("@floorId", floorId);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Only sets enabled to true for this floor; there is no counterpart here that sets it to
        /// false.
        /// </summary>
        public bool EditFloor(int floorId)
        {
            var sqlCommand = new MySqlCommand("update floor set enabled = true where floor_Id = @floorId");
            sqlCommand.Parameters.AddWithValue("@floorId", floorId);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Removes the row itself instead of disabling it.
        /// </summary>
        public bool DeleteFloor(int floorId)
        {
            var sqlCommand = new MySqlCommand("delete from floor where floor_Id = @floorId");
            sqlCommand.Parameters.AddWithValue("@floorId", floorId);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Re-enables every floor of the case in one statement.
        /// </summary>
        public bool EnabledAllFloors(int caseId)
        {
            var sqlCommand = new MySqlCommand("update floor set enabled = true where case_id = @caseId");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);

            return NonQuery(sqlCommand);
        }

        public bool UpdateQrCode(byte[] qrCode, string versionNumber, string patchNotes)
        {
            // Has no where clause, so every row in qr_code gets the same image, version number and
            // patch notes.
            var sqlCommand = new MySqlCommand("update qr_code set qr_code = @qrCode, version_number = @versionNumber, patch_notes = @patchNotes");
            sqlCommand.Parameters.AddWithValue("@qrCode", qrCode);
            sqlCommand.Parameters.AddWithValue("@versionNumber", versionNumber);
            sqlCommand.Parameters.AddWithValue("@patchNotes", patchNotes);

            return NonQuery(sqlCommand);
        }

        public DataTable GetQrCode()
        {
            var sqlCommand = new MySqlCommand("select * from qr_code");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Cases are switched on or off through the enabled flag instead of being deleted.
        /// </summary>
        public bool EnableDisableCaseNumber(int caseId, bool active)
        {
            var sqlCommand = new MySqlCommand("update case_number set enabled = @newValue where case_id = @caseId");
            sqlCommand.Parameters.AddWithValue("@caseId", caseId);
            sqlCommand.Parameters.AddWithValue("@newValue", active);

            return NonQuery(sqlCommand);
        }

        /// <summary>
        /// Same inclusive date filter and date format as GetReportInfo, but returns only the case
        /// number and date.
        /// </summary>
        public DataTable GetCaseWithDate(int caseId, DateTime from, DateTime to)
        {
            var sqlCommand =
                new MySqlCommand("select case_number.case_number, DATE_FORMAT(inspection_date, '%d-%m-%Y') from case_info left join case_number on case_info.case_id = case_number.case_id where case_number.case_id = @id and @from <= inspection_date and @to >= inspection_date");
            sqlCommand.Parameters.AddWithValue("@id", caseId);
            sqlCommand.Parameters.AddWithValue("@from", from);
            sqlCommand.Parameters.AddWithValue("@to", to);

            return Query(sqlCommand);
        }

        public DataTable GetActiveCasesWithUser()
        {
            // The left join keeps cases whose active_user_id matches no user, and fills the
            // username and full name columns with a fixed text instead of null. The enabled column
            // is turned into yes or no text.
            var sqlCommand = new MySqlCommand("select case_number, address, if(enabled, 'Ja', 'Nej'), if(user.username is not null, user.username, 'Ingen bruger er tilknyttet sagen'), if(user.full_name is not null, user.full_name, 'Ingen bruger er tilknyttet sagen') from case_number left join user on user.user_id = case_number.active_user_id where enabled = true");
            return Query(sqlCommand);
        }

        /// <summary>
        /// Removes leading spaces from every floor name in all cases and returns how many rows it
        /// rewrote, as text. Only the space character is stripped, so tabs and trailing spaces
        /// stay. For example, "  3" becomes "3". This matters because CheckFloor compares names
        /// exactly, so "3" and " 3" would otherwise count as different floors. A failed read gives
        /// null.
        /// </summary>
        public string FixFloorNames()
        {
            // Raised after the update call for each changed name, whether or not that update
            // succeeded.
            int count = 0;

            var sqlCommand = new MySqlCommand("select floor_id, floor_name from floor");
            var data = Query(sqlCommand);
            if (data == null) return null;

            foreach (DataRow floor in data.Rows)
            {
                int id = Convert.ToInt32(floor[0]);
                string floorName = floor[1].ToString();
                bool changed = false;

                // Removes one leading space per pass; a null name has already become an empty
                // string through ToString, so the Length check stops the loop at once.
                while (floorName.Length > 0 && floorName.Substring(0, 1) == " ")
                {
                    floorName = floorName.Substring(1, floorName.Length - 1);
                    changed = true;
                }

                // Rows whose names had no leading space are skipped, so running this a second time
                // rewrites nothing and returns "0".
                if (changed)
                {
                    sqlCommand = new MySqlCommand("update floor set floor_name = @floorName where floor_id = @id");
                    sqlCommand.Parameters.AddWithValue("@id", id);
                    sqlCommand.Parameters.AddWithValue("@floorName", floorName);

                    NonQuery(sqlCommand);
                    count++;
                }
            }

            return count.ToString();
        }

        /// <summary>
        /// Reads the stored program version from every global_settings row; the comparison with the
        /// running version happens elsewhere.
        /// </summary>
        public DataTable GetVersionNeeded()
        {
            var sqlCommand = new MySqlCommand("select program_version from global_settings");

            return Query(sqlCommand);
        }

        /// <summary>
        /// Writes a mysqldump of the database to a new timestamped .sql file under the databasePath
        /// setting. True means the dump process ran to the end without an exception and the tool
        /// exited with code 0.
        /// </summary>
        public bool backup()
        {
            StreamWriter file = null;
            try
            {
                // databasePath is joined to the file name without a separator, so the setting must
                // end with one. The current time's ':' and '/' are replaced because Windows does
                // not allow them in file names, so a time of 14:05:09 becomes 14.05.09; the exact
                // text depends on the machine's culture settings.
                string backupFile = Properties.Settings.Default["databasePath"] + "database backup " + DateTime.Now.ToString().Replace(":", ".").Replace("/","-") + ".sql";

                // Creates the folder if it is missing and does nothing if it already exists, so
                // the StreamWriter below can create its file.
                Directory.CreateDirectory(Properties.Settings.Default["databasePath"].ToString());

                file = new StreamWriter(backupFile);

                ProcessStartInfo proc = new ProcessStartInfo();

                // mysqldump.exe is expected in a fixed folder under Program Files (x86); if it is
                // not there, Process.Start throws and the catch block reports it.
                proc.FileName = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Ventilation Rapport\mysqldump.exe").Replace('\\', Path.DirectorySeparatorChar);

                proc.RedirectStandardInput = false;
                // Redirecting stdout lets the dump be read below; stderr is not redirected, so
                // tool errors show up only through the exit code.
                proc.RedirectStandardOutput = true;

                var db = new MySqlConnectionStringBuilder(connectionString);
                // The character-set option is appended to the user name, so it ends up as a
                // separate argument after the -u value. The password is passed on the command line
                // as -p followed directly by the value.
                proc.Arguments = string.Format(@"-u{0} -p{1} -h{2} {3}", db.UserID + " --default-character-set=latin1", db.Password, db.Server, db.Database);
                proc.UseShellExecute = false;

                Process p = Process.Start(proc);
                // Output is read to the end before WaitForExit; waiting first could block forever
                // once mysqldump filled the pipe buffer.
                string res = p.StandardOutput.ReadToEnd();
                file.WriteLine(res);
                p.WaitForExit();

                file.Close();
                // ExitCode is read before Close, because Close releases the process information it
                // comes from.
                int exitCode = p.ExitCode;
                p.Close();

                return exitCode == 0;
            }
            catch (Exception e)
            {
                // The backup file is closed here too, so a failure does not leave it open and locked.
                file?.Close();
                MessageBox.Show(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Attaches a new connection to the command, opens it and fills a DataTable through
        /// MySqlDataAdapter. A query with no rows gives an empty table, while any failure gives
        /// null after two message boxes, so callers must check for null before reading rows.
        /// </summary>
        private DataTable Query(MySqlCommand command)
        {
            var dataTable = new DataTable();

            try
            {
                using (var db = new MySqlConnection(connectionString))
                {
                    // The inner catch handles failures while opening or filling; the using block
                    // still disposes the connection on its way out.
                    try
                    {
                        command.Connection = db;
                        db.Open();

                        var da = new MySqlDataAdapter(command);
                        da.Fill(dataTable);

                        db.Close();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Der kunne ikke oprettes forbindelse, prøve at check om du har internet");
                        MessageBox.Show("Query error: " + e);
                        return null;
                    }
                }
            }
            catch (Exception ce)
            {
                MessageBox.Show("Der skete en ukent fejl");
                MessageBox.Show("Connection error: " + ce);
                return null;
            }

            return dataTable;
        }

        /// <summary>
        /// Returns true when ExecuteNonQuery does not throw; the affected-row count is ignored, so
        /// an update or delete whose where clause matches nothing also returns true.
        /// </summary>
        private bool NonQuery(MySqlCommand command)
        {
            try
            {
                using (var db = new MySqlConnection(connectionString))
                {
                    try
                    {
                        command.Connection = db;
                        db.Open();
                        command.ExecuteNonQuery();
                        db.Close();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Der kunne ikke oprettes forbindelse, prøve at check om du har internet");
                        MessageBox.Show("Query error: " + e);
                        return false;
                    }
                }
            }
            catch (Exception ce)
            {
                MessageBox.Show("Connection error: " + ce);
                MessageBox.Show("Der kunne ikke blive oprettet forbindelse til databasen");
                return false;
            }

            return true;
        }
    }
}
