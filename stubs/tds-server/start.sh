#!/bin/bash
# Starts the SQL Server stand-in: a throw-away PostgreSQL 15 cluster on 127.0.0.1:55432 (database
# eaapps, with citext) and tds_server.py on 127.0.0.1:14330 handing statements on to it.
# Installs postgresql and python3-psycopg2 from Debian's packages when they are missing.
#   bash stubs/tds-server/start.sh [folder for the cluster, default /tmp/ea-pg]
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
DIR="${1:-/tmp/ea-pg}"
if ! dpkg -s postgresql python3-psycopg2 >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends postgresql python3-psycopg2 >/dev/null
fi
BIN=$(ls -d /usr/lib/postgresql/*/bin | tail -1)
install -d -o postgres "$DIR"
if [ ! -f "$DIR/data/PG_VERSION" ]; then
    su postgres -c "$BIN/initdb -D $DIR/data -A trust -U postgres" >/dev/null
fi
if ! su postgres -c "$BIN/pg_ctl -D $DIR/data status" >/dev/null 2>&1; then
    su postgres -c "$BIN/pg_ctl -D $DIR/data -w -l $DIR/log -o '-c listen_addresses=127.0.0.1 -p 55432 -k $DIR' start" >/dev/null
fi
PSQL="psql -h 127.0.0.1 -p 55432 -U postgres -v ON_ERROR_STOP=1 -q"
$PSQL -tAc "select 1 from pg_database where datname='eaapps'" | grep -q 1 || $PSQL -c "create database eaapps"
$PSQL -d eaapps -c "create extension if not exists citext"
if ! (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null; then
    nohup /usr/bin/python3 "$HERE/tds_server.py" --port 14330 > "$DIR/tds.log" 2>&1 &
    for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.1; done
fi
echo "SQL Server stand-in on 127.0.0.1:14330 (PostgreSQL on 127.0.0.1:55432)"
