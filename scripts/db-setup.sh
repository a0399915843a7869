#!/usr/bin/env bash
# Run as root on Debian 12 with mariadb-server installed. Starts MariaDB if none answers, (re)creates
# the database `mercadolibre` and its user mercadolibre/mercadolibre, loads Site/App_Data/MercadoLibre.sql
# (tables, procedures, seed: login admin/admin) and creates the log folder of the SysLogFilePath flag.
# Running it again reloads the database from scratch.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld /var/log/mysql
    chown mysql:mysql /run/mysqld /var/log/mysql
    if [ ! -d /var/lib/mysql/mysql ]; then
        mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    fi
    setsid /usr/sbin/mariadbd --user=mysql >>/var/log/mysql/mariadbd.log 2>&1 < /dev/null &
    for i in $(seq 1 60); do
        mariadb-admin ping >/dev/null 2>&1 && break
        [ "$i" = 60 ] && { echo "MariaDB did not start; see /var/log/mysql/mariadbd.log" >&2; exit 1; }
        sleep 1
    done
fi

mariadb <<'SQL'
DROP DATABASE IF EXISTS mercadolibre;
CREATE DATABASE mercadolibre CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'mercadolibre'@'localhost' IDENTIFIED BY 'mercadolibre';
CREATE USER IF NOT EXISTS 'mercadolibre'@'%' IDENTIFIED BY 'mercadolibre';
ALTER USER 'mercadolibre'@'localhost' IDENTIFIED BY 'mercadolibre';
ALTER USER 'mercadolibre'@'%' IDENTIFIED BY 'mercadolibre';
GRANT ALL PRIVILEGES ON mercadolibre.* TO 'mercadolibre'@'localhost';
GRANT ALL PRIVILEGES ON mercadolibre.* TO 'mercadolibre'@'%';
SQL
mariadb mercadolibre < Site/App_Data/MercadoLibre.sql

mkdir -p /var/lib/mercadolibre/logs
chmod 777 /var/lib/mercadolibre/logs
echo "Database mercadolibre loaded."
