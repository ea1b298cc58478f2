#!/usr/bin/env bash
# Starts the SQL Server replacement on 127.0.0.1:1433 (stubs/SqlServer): SQL Server's wire protocol (TDS) answered by
# stubs/SqlServer/server.py in front of a PostgreSQL 15 cluster of its own on 127.0.0.1:5433.
#   bash build/sqlserver.sh start     initdb on first start, start PostgreSQL and the front, build the databases
#   bash build/sqlserver.sh stop      stop the front and PostgreSQL (everything start started)
#   bash build/sqlserver.sh status    say whether it runs
# Each folder database/<DbName>/ becomes a database: created when missing (HRSUITE_FRESH=1: dropped and created again),
# with stubs/SqlServer/prelude.sql run into it; then the folder's *.sql files (T-SQL, batches split by GO) that it has
# not run yet are run into it in name order.
# Data, pid files and logs live in ${HRSUITE_SQLDATA:-${TMPDIR:-/tmp}/hrsuite-sqlserver} (front.log: one line per batch).
set -uo pipefail
cmd="${1:-}"
root="$(cd "$(dirname "$0")/.." && pwd)"
data="${HRSUITE_SQLDATA:-${TMPDIR:-/tmp}/hrsuite-sqlserver}"
pgbin=/usr/lib/postgresql/15/bin
py=/usr/bin/python3
server="$root/stubs/SqlServer/server.py"
export HRSUITE_SQLDATA="$data"

# PostgreSQL refuses to run as root: as root it runs as the postgres user.
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

front_running() { [ -f "$data/front.pid" ] && kill -0 "$(cat "$data/front.pid")" 2>/dev/null; }
pg_running() { [ -f "$data/pg/postmaster.pid" ] && as_pg "$pgbin/pg_ctl" -D "$data/pg" status >/dev/null 2>&1; }
port_answers() { "$py" -c 'import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(("127.0.0.1",1433)))' 2>/dev/null; }

stop() {
  if [ -f "$data/front.pid" ]; then
    pid="$(cat "$data/front.pid")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$data/front.pid"
  fi
  if [ -f "$data/pg/postmaster.pid" ]; then
    as_pg "$pgbin/pg_ctl" -D "$data/pg" -m fast -w stop >/dev/null 2>&1 || {
      pid="$(head -1 "$data/pg/postmaster.pid" 2>/dev/null)"; [ -n "$pid" ] && kill -9 "$pid" 2>/dev/null; }
  fi
}

case "$cmd" in
  stop) stop; echo "sqlserver stopped"; exit 0 ;;
  status)
    if front_running && port_answers; then echo "sqlserver running on 127.0.0.1:1433"; exit 0; fi
    echo "sqlserver not running"; exit 1 ;;
  start) ;;
  *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac

mkdir -p "$data"
[ "$(id -u)" = 0 ] && chown postgres: "$data"
if [ ! -f "$data/pg/PG_VERSION" ]; then
  rm -rf "$data/pg"
  as_pg "$pgbin/initdb" -D "$data/pg" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >"$data/initdb.log" 2>&1 \
    || { echo "sqlserver: initdb failed, see $data/initdb.log" >&2; cat "$data/initdb.log" >&2; exit 1; }
  cat >>"$data/pg/postgresql.conf" <<EOF
listen_addresses = '127.0.0.1'
port = 5433
unix_socket_directories = '$data'
max_connections = 300
fsync = off
synchronous_commit = off
full_page_writes = off
EOF
fi
if ! pg_running; then
  as_pg "$pgbin/pg_ctl" -D "$data/pg" -l "$data/postgres.log" -w -t 60 start >/dev/null \
    || { echo "sqlserver: PostgreSQL did not start, see $data/postgres.log" >&2; tail -20 "$data/postgres.log" >&2; exit 1; }
fi
if ! front_running; then
  nohup "$py" "$server" --serve >>"$data/front.out" 2>&1 &
  echo $! >"$data/front.pid"
fi
for _ in $(seq 1 60); do port_answers && break; sleep 0.25; done
port_answers || { echo "sqlserver: the front did not start, see $data/front.out" >&2; tail -20 "$data/front.out" >&2; stop; exit 1; }

# The databases of the repo: created when missing, then the scripts not run yet go through the front's executor.
fresh=""; [ "${HRSUITE_FRESH:-}" = 1 ] && fresh="--fresh"
for dir in "$root"/database/*/; do
  [ -d "$dir" ] || continue
  "$py" "$server" --build-db "$(basename "$dir")" "$dir" $fresh
done
echo "sqlserver running on 127.0.0.1:1433 (data and logs: $data)"
