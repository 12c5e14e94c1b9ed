#!/bin/bash
# Starts or stops the project's private MariaDB (sql_mode=ORACLE,NO_BACKSLASH_ESCAPES: a backslash is plain text, as on Oracle) on 127.0.0.1:$DB_PORT,
# with its data under .run/mariadb, and loads every schema: scripts/oracle_compat.sql into
# each database, then each application's own schema.sql.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"; DATA="$RUN/mariadb"; DB_PORT="${DB_PORT:-3316}"
SOCK="$RUN/mariadb.sock"
sql() { mariadb --socket="$SOCK" -uroot "$@"; }
case "$1" in
start)
  mkdir -p "$RUN"
  if [ -S "$SOCK" ] && sql -e "select 1" >/dev/null 2>&1; then exit 0; fi
  rm -rf "$DATA"
  mariadb-install-db --no-defaults --user=root --datadir="$DATA" --lower-case-table-names=1 --auth-root-authentication-method=normal >"$RUN/mariadb-install.log" 2>&1
  mariadbd --no-defaults --user=root --datadir="$DATA" --socket="$SOCK" --bind-address=127.0.0.1 \
    --port="$DB_PORT" --lower-case-table-names=1 --pid-file="$RUN/mariadb.pid" --sql-mode=ORACLE,NO_BACKSLASH_ESCAPES --character-set-server=utf8mb4 \
    --log-error="$RUN/mariadb.err" &
  for i in $(seq 60); do sql -e "select 1" >/dev/null 2>&1 && break; sleep 0.5; done
  sql -e "create user if not exists app@'127.0.0.1' identified by 'app'; grant all on *.* to app@'127.0.0.1';"
  for db in corelib selrito accessment; do
    sql -e "create database if not exists $db character set utf8mb4"
    sql "$db" < "$ROOT/scripts/oracle_compat.sql"
  done
  [ -f "$ROOT/testweb/schema.sql" ] && sql selrito < "$ROOT/testweb/schema.sql"
  [ -f "$ROOT/Accessment/schema.sql" ] && sql accessment < "$ROOT/Accessment/schema.sql"
  echo "MariaDB on 127.0.0.1:$DB_PORT" ;;
stop)
  [ -f "$RUN/mariadb.pid" ] && kill "$(cat "$RUN/mariadb.pid")" 2>/dev/null || true
  for i in $(seq 40); do [ -f "$RUN/mariadb.pid" ] || break; sleep 0.5; done ;;
*) echo "usage: $0 start|stop"; exit 2 ;;
esac
