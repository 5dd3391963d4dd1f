#!/usr/bin/env bash
# Installs what Ventilations_rapport needs here (Debian, as root): Mono, Xvfb, MariaDB with the
# v_report database and the user of the connectionString setting, and the install folder
# /Ventilation Rapport/ with the report templates and mysqldump.exe.
set -e
cd "$(dirname "$0")"
apt-get update
DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel xvfb xauth mariadb-server mariadb-client
service mariadb start
mysql -e "use v_report" 2>/dev/null || mysql < src/v_report.sql
mysql -e "CREATE USER IF NOT EXISTS 'vrapport'@'localhost' IDENTIFIED BY 'vrapport'; GRANT ALL ON v_report.* TO 'vrapport'@'localhost';"
mkdir -p "/Ventilation Rapport/Backup" "/Ventilation Rapport/Rapporter"
cp templates/master.xlsx templates/case-master.xlsx "/Ventilation Rapport/"
ln -sf "$(command -v mysqldump)" "/Ventilation Rapport/mysqldump.exe"
