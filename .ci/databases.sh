#!/usr/bin/env bash
# Installs, starts and prepares the database servers the DataBase tests connect to on 127.0.0.1:
# MariaDB and PostgreSQL with PostGIS, each with the database and user below. Safe to rerun.
# The tests read the same settings from VELDAVIA_MYSQL / VELDAVIA_PGSQL (connection strings).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
db=veldavia_test user=veldavia pass=veldavia
apt-get install -y -q mariadb-server postgresql postgis libsqlite3-0 libmono-sqlite4.0-cil >/dev/null

# MariaDB
if ! mysqladmin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (setsid mysqld_safe --bind-address=127.0.0.1 --local-infile=1 >/dev/null 2>&1 &)
  for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS $db;
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$pass';
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$pass';
GRANT ALL ON $db.* TO '$user'@'127.0.0.1';
GRANT ALL ON $db.* TO '$user'@'localhost';
SQL

# PostgreSQL + PostGIS
ver=$(pg_lsclusters -h | awk '$2 == "main" {print $1}' | sort -V | tail -1)
if [ -z "$ver" ]; then
  ver=$(ls /usr/lib/postgresql | sort -V | tail -1)
  pg_createcluster "$ver" main
fi
pg_ctlcluster "$ver" main status >/dev/null 2>&1 || pg_ctlcluster "$ver" main start
for _ in $(seq 60); do su postgres -c "pg_isready -q -h 127.0.0.1" && break; sleep 1; done
psql_as_root() { su postgres -c "PGOPTIONS=--client-min-messages=warning psql -v ON_ERROR_STOP=1 -q -d ${1}" ; }
psql_as_root postgres <<SQL
DO \$\$BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$user') THEN
    CREATE ROLE $user LOGIN PASSWORD '$pass';
  END IF;
END\$\$;
SQL
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = '$db'\"" | grep -q 1; then
  su postgres -c "createdb -O $user $db"
fi
echo "CREATE EXTENSION IF NOT EXISTS postgis;" | psql_as_root "$db"
