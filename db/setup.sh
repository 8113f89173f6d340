#!/usr/bin/env bash
# Installs and starts MariaDB, creates the database and user that App.config names, loads the schema.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server < /dev/null
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start
fi
for _ in $(seq 30); do
    mariadb-admin ping >/dev/null 2>&1 && break
    sleep 1
done
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS cyvator;
CREATE USER IF NOT EXISTS 'cyvator'@'localhost' IDENTIFIED BY 'cyvator';
GRANT ALL PRIVILEGES ON cyvator.* TO 'cyvator'@'localhost';
SQL
mariadb cyvator < schema.sql
