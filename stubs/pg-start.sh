#!/bin/bash
# Starts a throw-away PostgreSQL cluster on 127.0.0.1 for the DB2 stand-in (stubs/IBM.Data.DB2),
# creates the test database and the DB2 catalog views (stubs/db2-catalog.sql), and prints the
# connection setting to export. Usage: eval "$(bash stubs/pg-start.sh)"
set -e
PORT=${DB2_PG_PORT:-55432}
DIR=${DB2_PG_DIR:-/tmp/db2-stand-in-pg}
BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
HERE=$(cd "$(dirname "$0")" && pwd)
if ! su postgres -c "$BIN/pg_ctl -D $DIR/data status" >/dev/null 2>&1; then
  rm -rf "$DIR"; mkdir -p "$DIR"; chown postgres "$DIR"
  echo postgres > "$DIR/pw"; chown postgres "$DIR/pw"
  su postgres -c "$BIN/initdb -D $DIR/data -U postgres -A md5 --pwfile=$DIR/pw" >/dev/null
  su postgres -c "$BIN/pg_ctl -D $DIR/data -l $DIR/log -w -o '-p $PORT -k $DIR -c listen_addresses=127.0.0.1' start" >/dev/null
fi
export PGPASSWORD=postgres PGOPTIONS="-c client_min_messages=warning"
psql -h 127.0.0.1 -p $PORT -U postgres -tAc "SELECT 1 FROM pg_database WHERE datname='db2test'" | grep -q 1 \
  || psql -h 127.0.0.1 -p $PORT -U postgres -qc "CREATE DATABASE db2test" >/dev/null
psql -h 127.0.0.1 -p $PORT -U postgres -d db2test -q -v ON_ERROR_STOP=1 -f "$HERE/db2-catalog.sql" >/dev/null
echo "export DB2_CONNECTION_STRING='Server=127.0.0.1:$PORT;Database=db2test;UID=postgres;PWD=postgres'"
