#!/usr/bin/env bash
# Stand-in for the hub's SQL Server: MariaDB (Debian's mariadb-server), installed when it is missing, started on
# 127.0.0.1:3307 with its own data folder, sql_mode=MSSQL and lower_case_table_names=1. Each run makes the database
# dorratia anew with its user, loads src/schema.sql, then each SQL file named as an argument.
set -euo pipefail
cd "$(dirname "$0")/.."
DATA=${DORRATIA_DB_DATA:-/tmp/dorratia-db}
SOCKET=$DATA/mariadb.sock
if ! command -v mariadbd >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin --socket="$SOCKET" ping >/dev/null 2>&1; then
  if [ ! -d "$DATA/mysql" ]; then
    mkdir -p "$DATA" && chown mysql:mysql "$DATA"
    mariadb-install-db --user=mysql --datadir="$DATA" --lower-case-table-names=1 >/dev/null
  fi
  setsid mariadbd --user=mysql --datadir="$DATA" --socket="$SOCKET" --pid-file="$DATA/mariadb.pid" \
    --bind-address=127.0.0.1 --port=3307 --sql-mode=MSSQL --lower-case-table-names=1 \
    --log-error="$DATA/error.log" </dev/null >/dev/null 2>&1 &
  for _ in $(seq 60); do mariadb-admin --socket="$SOCKET" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$SOCKET" -u root <<'SQL'
DROP DATABASE IF EXISTS dorratia;
CREATE DATABASE dorratia;
CREATE USER IF NOT EXISTS 'dorratia'@'127.0.0.1' IDENTIFIED BY 'dorratia';
GRANT ALL ON dorratia.* TO 'dorratia'@'127.0.0.1';
SQL
for FILE in src/schema.sql "$@"; do
  mariadb --socket="$SOCKET" -u root dorratia < "$FILE"
done
