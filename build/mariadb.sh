#!/usr/bin/env bash
# The device software databases that the transfer service (001_BioMetrixCore) reads with AttendanceType 2:
#   Provider mysql:      MariaDB (Debian's mariadb-server) on 127.0.0.1:3307, database attendance (database-sources/mysql.sql)
#   Provider postgresql: database attendance in the SQL Server replacement's PostgreSQL cluster on 127.0.0.1:5433
#                        (database-sources/postgresql.sql); start build/sqlserver.sh first.
#   bash build/mariadb.sh start     create the data folder and run mysql.sql on first start, start MariaDB, create the
#                                   PostgreSQL database when it is missing
#   bash build/mariadb.sh stop      stop MariaDB (the PostgreSQL cluster is build/sqlserver.sh's)
#   bash build/mariadb.sh status    say what runs
# HRSUITE_FRESH=1 start: both databases from their scripts again, empty. MariaDB's data, socket and log live in
# ${TMPDIR:-/tmp}/hrsuite-mariadb.
set -uo pipefail
cmd="${1:-}"
root="$(cd "$(dirname "$0")/.." && pwd)"
run="${TMPDIR:-/tmp}/hrsuite-mariadb"
data="$run/data"; sock="$run/mysqld.sock"; pidf="$run/mysqld.pid"; log="$run/mysqld.log"
me="$(id -un)"
client() { mariadb --no-defaults --socket="$sock" -uroot "$@"; }
pg() { psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 5433 -U postgres "$@"; }

running() { [ -f "$pidf" ] && kill -0 "$(cat "$pidf")" 2>/dev/null; }
pg_answers() { pg_isready -q -h 127.0.0.1 -p 5433 2>/dev/null; }

stop() {
  if [ -f "$pidf" ]; then
    pid="$(cat "$pidf")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$pidf"
  fi
}

case "$cmd" in
  stop) stop; echo "mariadb stopped"; exit 0 ;;
  status)
    rc=0
    if running; then echo "mariadb running on 127.0.0.1:3307"; else echo "mariadb not running"; rc=1; fi
    if pg_answers && [ "$(pg -tAc "SELECT 1 FROM pg_database WHERE datname = 'attendance'")" = 1 ]; then
      echo "postgresql source: database attendance on 127.0.0.1:5433"
    else
      echo "postgresql source: not there (127.0.0.1:5433)"; rc=1
    fi
    exit $rc ;;
  start) ;;
  *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac

# MariaDB
if [ "${HRSUITE_FRESH:-}" = 1 ]; then stop; rm -rf "$data"; fi
mkdir -p "$run"
created=""
if [ ! -d "$data/mysql" ]; then
  rm -rf "$data"
  mariadb-install-db --no-defaults --datadir="$data" --user="$me" --auth-root-authentication-method=socket \
    --auth-root-socket-user="$me" --skip-test-db >"$run/install.log" 2>&1 \
    || { echo "mariadb: mariadb-install-db failed, see $run/install.log" >&2; tail -20 "$run/install.log" >&2; exit 1; }
  created=1
fi
# MySql.Data (the service's client) reads every collation id at connect: NO_NULL_COLLATION_IDS gives MariaDB's newer
# collations the ids it expects.
if ! running; then
  nohup mariadbd --no-defaults --datadir="$data" --socket="$sock" --port=3307 --bind-address=127.0.0.1 \
    --pid-file="$pidf" --log-error="$log" --user="$me" --skip-name-resolve --old-mode=NO_NULL_COLLATION_IDS \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >/dev/null 2>&1 &
fi
for _ in $(seq 1 120); do client -e "SELECT 1" >/dev/null 2>&1 && break; sleep 0.25; done
client -e "SELECT 1" >/dev/null 2>&1 || { echo "mariadb: did not start, see $log" >&2; tail -20 "$log" >&2; stop; exit 1; }
if [ -n "$created" ]; then
  client <"$root/database-sources/mysql.sql" || { echo "mariadb: database-sources/mysql.sql failed" >&2; exit 1; }
fi
echo "mariadb running on 127.0.0.1:3307 (data and log: $run)"

# PostgreSQL: the replacement's cluster (trust authentication, superuser postgres)
if ! pg_answers; then
  echo "postgresql source: 127.0.0.1:5433 does not answer; start build/sqlserver.sh, then this again" >&2
  exit 0
fi
[ "${HRSUITE_FRESH:-}" = 1 ] && pg -d postgres -c "DROP DATABASE IF EXISTS attendance WITH (FORCE)"
if [ "$(pg -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'attendance'")" != 1 ]; then
  pg -d postgres -c "CREATE DATABASE attendance" \
    && pg -d attendance -f "$root/database-sources/postgresql.sql" \
    || { echo "postgresql source: database-sources/postgresql.sql failed" >&2; exit 1; }
fi
echo "postgresql source: database attendance on 127.0.0.1:5433"
