#!/bin/bash
# Starts/stops the stand-in for Microsoft SQL Server: a private PostgreSQL 15 cluster (run as user
# postgres, data in /tmp/visualgroups-pg-*, port 54329, database visualgroups with citext and database/visualgroups.sql)
# and the TDS server of stubs/tds on 127.0.0.1:14330 that Mono's SqlClient talks to.
# usage: scripts/db.sh start | stop     (both idempotent; start reloads the schema when the file changed)
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=${VG_RUN:-$ROOT/.run}
# PostgreSQL runs as user postgres, which may not reach into the checkout (e.g. under /root): its folder is in /tmp
PGHOME=/tmp/visualgroups-pg-$(echo "$RUN" | md5sum | cut -c1-8)
PGDATA=$PGHOME/data
PGBIN=/usr/lib/postgresql/15/bin
PGPORT=${VG_PG_PORT:-54329}
TDSPORT=${VG_TDS_PORT:-14330}
DB=visualgroups
SCHEMA=$ROOT/database/visualgroups.sql
PIDFILE=$RUN/tds.pid
as_pg() { runuser -u postgres -- "$@"; }
psql_pg() { as_pg env PGOPTIONS="-c client_min_messages=warning" "$PGBIN/psql" -h 127.0.0.1 -p $PGPORT -U postgres -v ON_ERROR_STOP=1 -q "$@"; }

start() {
  mkdir -p "$RUN"
  chmod o+x "$RUN"
  if [ ! -f "$PGDATA/PG_VERSION" ]; then
    rm -rf "$PGHOME"; mkdir -p "$PGDATA"; chown -R postgres: "$PGHOME"; chmod 700 "$PGDATA"
    as_pg "$PGBIN/initdb" -D "$PGDATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$RUN/pg-initdb.log"
  fi
  touch "$PGHOME/pg.log"; chown postgres: "$PGHOME/pg.log"
  if ! as_pg "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
    as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -l "$PGHOME/pg.log" -w -t 60 \
      -o "-p $PGPORT -c listen_addresses=127.0.0.1 -c unix_socket_directories='' -c max_connections=300" start >/dev/null
  fi
  # (re)create the database when it is missing or the schema file changed since it was loaded
  sum=$( { cat "$SCHEMA" 2>/dev/null || true; } | md5sum | cut -d' ' -f1)
  if [ "$(psql_pg -d postgres -tAc "select 1 from pg_database where datname='$DB'")" != 1 ] \
     || [ "$(cat "$RUN/pg.schema" 2>/dev/null)" != "$sum" ]; then
    psql_pg -d postgres -c "drop database if exists $DB with (force)" -c "create database $DB"
    psql_pg -d $DB -c "create extension if not exists citext"
    if [ -f "$SCHEMA" ]; then psql_pg -d $DB -f - <"$SCHEMA" >"$RUN/schema.log"; fi
    echo "$sum" >"$RUN/pg.schema"
  fi
  if [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; then return 0; fi
  dotnet build "$ROOT/stubs/tds/tds.csproj" -nologo -v q >"$RUN/tds-build.log" 2>&1 || { cat "$RUN/tds-build.log"; exit 1; }
  setsid nohup dotnet "$ROOT/stubs/tds/bin/tds/tds.dll" $TDSPORT \
    "Host=127.0.0.1;Port=$PGPORT;Username=postgres;Search Path=dbo,public;Pooling=false" >>"$RUN/tds.log" 2>&1 </dev/null &
  echo $! >"$PIDFILE"
  for _ in $(seq 1 100); do
    if (exec 3<>/dev/tcp/127.0.0.1/$TDSPORT) 2>/dev/null; then return 0; fi
    kill -0 "$(cat "$PIDFILE")" 2>/dev/null || break
    sleep 0.2
  done
  echo "TDS server did not start, see $RUN/tds.log" >&2; tail -20 "$RUN/tds.log" >&2; exit 1
}

stop() {
  if [ -f "$PIDFILE" ]; then
    pid=$(cat "$PIDFILE")
    if kill -0 "$pid" 2>/dev/null; then kill "$pid"; for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done; fi
    rm -f "$PIDFILE"
  fi
  if [ -f "$PGDATA/PG_VERSION" ] && as_pg "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
    as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -m fast -w stop >/dev/null
  fi
}

case "$1" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
