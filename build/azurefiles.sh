#!/usr/bin/env bash
# Runs the Azure Files replacement (stubs/AzureFiles) on 127.0.0.1:10004, path-style: http://127.0.0.1:10004/<account>.
#   bash build/azurefiles.sh start     start it (HRSUITE_FRESH=1: empty the shares first)
#   bash build/azurefiles.sh stop      stop it again
#   bash build/azurefiles.sh status    say whether it runs
# The account, its key and its shares are in stubs/AzureFiles/azurefiles.ini. The shares' files, the pid file and the
# log go to a temp dir; nothing else is touched.
set -uo pipefail
cmd="${1:-}"
root="$(cd "$(dirname "$0")/.." && pwd)"
run="${TMPDIR:-/tmp}/hrsuite-azurefiles"
port=10004

stop() {
  if [ -f "$run/azurefiles.pid" ]; then
    pid="$(cat "$run/azurefiles.pid")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$run/azurefiles.pid"
  fi
}

case "$cmd" in
  stop)
    stop; echo "azurefiles stopped"; exit 0 ;;
  status)
    if [ -f "$run/azurefiles.pid" ] && kill -0 "$(cat "$run/azurefiles.pid")" 2>/dev/null; then
      echo "azurefiles running: http://127.0.0.1:$port/ (data: $run/data)"; exit 0
    fi
    echo "azurefiles not running"; exit 1 ;;
  start) ;;
  *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac

stop
[ "${HRSUITE_FRESH:-}" = 1 ] && rm -rf "$run/data"
mkdir -p "$run/data"
nohup /usr/bin/python3 "$root/stubs/AzureFiles/azurefiles.py" "$run/data" "$port" >"$run/azurefiles.log" 2>&1 &
echo $! >"$run/azurefiles.pid"
for _ in $(seq 1 40); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "azurefiles on http://127.0.0.1:$port/ (data: $run/data, log: $run/azurefiles.log)"; exit 0; }
  kill -0 "$(cat "$run/azurefiles.pid")" 2>/dev/null || break
  sleep 0.25
done
echo "azurefiles did not start, see $run/azurefiles.log" >&2; cat "$run/azurefiles.log" >&2; stop; exit 1
