#!/usr/bin/env bash
# Loads the schema and procedures into the database named by $1 through the mariadb client args that follow.
set -euo pipefail
db=$1; shift
cd "$(dirname "$0")"
mariadb "$@" -e "DROP DATABASE IF EXISTS $db; CREATE DATABASE $db CHARACTER SET utf8mb4;"
for f in schema.sql procedures*.sql; do if [ -f "$f" ]; then mariadb "$@" "$db" < "$f"; fi; done
