#!/usr/bin/env bash
# Starts the web API stand-in on 127.0.0.1:8090 (stubs/WebApi): the client's web APIs (ClientApi.*) and its
# Authentication sign-in service, answering the routes of stubs/WebApi/routes.tsv from what the screens sent.
#   bash build/webapi.sh start     start it (build it first: dotnet build stubs/WebApi/WebApi.csproj)
#   bash build/webapi.sh stop      stop it (what it holds is kept in memory only, and goes with it)
#   bash build/webapi.sh status    say whether it runs
# Its pid file and log (one line per request) live in ${TMPDIR:-/tmp}/hrsuite-webapi.
set -uo pipefail
cmd="${1:-}"
port="${WEBAPI_PORT:-8090}"
root="$(cd "$(dirname "$0")/.." && pwd)"
exe="$root/stubs/WebApi/bin/Debug/WebApi.exe"
run="${TMPDIR:-/tmp}/hrsuite-webapi"
# a copy on another port keeps its own pid file, so that its start does not stop the one on 8090
[ "$port" = 8090 ] || run="$run-$port"

running() { [ -f "$run/webapi.pid" ] && kill -0 "$(cat "$run/webapi.pid")" 2>/dev/null; }
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }

stop() {
  if [ -f "$run/webapi.pid" ]; then
    pid="$(cat "$run/webapi.pid")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$run/webapi.pid"
  fi
}

case "$cmd" in
  stop) stop; echo "webapi stopped"; exit 0 ;;
  status)
    if running && answers; then echo "webapi running on http://127.0.0.1:$port/ (log: $run/webapi.log)"; exit 0; fi
    echo "webapi not running"; exit 1 ;;
  start) ;;
  *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac

[ -f "$exe" ] || { echo "webapi: $exe missing (dotnet build stubs/WebApi/WebApi.csproj first)" >&2; exit 1; }
stop
mkdir -p "$run"
nohup mono "$exe" "$port" >>"$run/webapi.log" 2>&1 &
echo $! >"$run/webapi.pid"
for _ in $(seq 1 40); do answers && break; sleep 0.25; done
answers || { echo "webapi: did not start, see $run/webapi.log" >&2; tail -20 "$run/webapi.log" >&2; stop; exit 1; }
echo "webapi serving on http://127.0.0.1:$port/ (log: $run/webapi.log)"
