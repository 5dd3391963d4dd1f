-- Database of Ventilations_rapport: every table and column that DAL's SQL names. Columns that
-- callers read by position (select *) stand in that order. Seeded with the rows the program
-- needs to find: its settings, the app's QR code and one administrator (admin / admin123).
CREATE DATABASE v_report CHARACTER SET utf8mb4;
USE v_report;

CREATE TABLE user (
    user_id int AUTO_INCREMENT PRIMARY KEY,
    username varchar(50) NOT NULL,
    new_password varchar(100) NOT NULL,
    full_name varchar(100) NOT NULL,
    program_enabled tinyint(1) NOT NULL DEFAULT 0,
    app_enabled tinyint(1) NOT NULL DEFAULT 0,
    admin tinyint(1) NOT NULL DEFAULT 0,
    salt varchar(50) NOT NULL,
    program_version varchar(20),
    program_login_datetime datetime
);

CREATE TABLE exhaust_fan_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE valve_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE fresh_air_valve_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE management_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE installation_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE measuring_instrument_type (id int AUTO_INCREMENT PRIMARY KEY, type varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE management_placement (id int AUTO_INCREMENT PRIMARY KEY, location varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);
CREATE TABLE installation_placement (id int AUTO_INCREMENT PRIMARY KEY, location varchar(100) NOT NULL, enabled tinyint(1) NOT NULL);

CREATE TABLE case_number (
    case_id int AUTO_INCREMENT PRIMARY KEY,
    case_number varchar(50) NOT NULL,
    address varchar(255),
    enabled tinyint(1) NOT NULL,
    creater_id int,
    program_version varchar(20),
    created_time datetime,
    original_user_id int,
    active_user_id int
);

CREATE TABLE floor (
    floor_id int AUTO_INCREMENT PRIMARY KEY,
    case_id int NOT NULL,
    floor_name varchar(50) NOT NULL,
    enabled tinyint(1) NOT NULL,
    creater_id int,
    created_time datetime,
    program_version varchar(20)
);

-- One report of a case: its inspection day and the equipment used.
CREATE TABLE case_info (
    info_id int AUTO_INCREMENT PRIMARY KEY,
    case_id int NOT NULL,
    inspection_date datetime,
    installation_type_id int,
    installation_placement_id int,
    management_type_id int,
    management_placement_id int,
    ceiling_access varchar(50),
    measuring_instrument_type_id int,
    wind_speed varchar(20),
    temperature varchar(20),
    user_id int
);

-- One line of a report: case_id holds the case_info.info_id of the report it belongs to.
CREATE TABLE case_row (
    info_id int AUTO_INCREMENT PRIMARY KEY,
    case_id int NOT NULL,
    floor varchar(50),
    not_home time,
    kitchen_exhaust_fan_type_id int,
    kitchen_base_pressure varchar(20),
    kitchen_base_m3h varchar(20),
    kitchen_base_setting varchar(20),
    kitchen_forced_pressure varchar(20),
    kitchen_forced_m3h varchar(20),
    kitchen_forced_setting varchar(20),
    kitchen_leaky_faucet tinyint(1),
    bathroom_valve_type_id int,
    bathroom_base_pressure varchar(20),
    bathroom_base_m3h varchar(20),
    bathroom_base_setting varchar(20),
    bathroom_forced_pressure varchar(20),
    bathroom_forced_m3h varchar(20),
    bathroom_forced_setting varchar(20),
    bathroom_leaky_faucet tinyint(1),
    bathroom_toilet_run tinyint(1),
    bathroom_mold int,
    guest_bathroom_valve_type_id int,
    guest_bathroom_base_pressure varchar(20),
    guest_bathroom_base_m3h varchar(20),
    guest_bathroom_base_setting varchar(20),
    guest_bathroom_forced_pressure varchar(20),
    guest_bathroom_forced_m3h varchar(20),
    guest_bathroom_forced_setting varchar(20),
    guest_bathroom_leaky_faucet tinyint(1),
    guest_bathroom_toilet_run tinyint(1),
    fresh_air_intake_valve_type_id int,
    fresh_air_intake_valve_str varchar(50),
    fresh_air_intake_valve_amount int,
    notes text,
    got_key tinyint(1),
    inspection_date datetime
);

CREATE TABLE qr_code (qr_code longblob, version_number varchar(20), patch_notes text);

CREATE TABLE global_settings (program_version varchar(20) NOT NULL, license_active tinyint(1) NOT NULL);

INSERT INTO global_settings(program_version, license_active) VALUES('1.0.0.0', 0);
INSERT INTO qr_code(qr_code, version_number, patch_notes) VALUES(NULL, '1.0.0.0', '');
INSERT INTO user(username, new_password, full_name, program_enabled, app_enabled, admin, salt)
    VALUES('admin', 'W+jMnDN4xdl9QJ6phboo6XT5sw13z6s/JbNPiPKf/vs=', 'Administrator', 1, 1, 1, 'kXndHhzVHaYuainF6GKXUzRZhD7RtRsTA6wElwIzN0ocMVsTFS');
