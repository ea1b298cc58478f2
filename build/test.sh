#!/usr/bin/env bash
# Builds the whole suite and runs the tests under Mono; prints "N passed, N failed" on its own line.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build HRSuite.slnx -nologo -v q -clp:NoSummary || { echo "build failed"; exit 1; }
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
# The hosts' replacements the tests run against, on 127.0.0.1; the SQL Server replacement on fresh databases.
services="sqlserver mariadb webapi azurefiles mailftp"
stop_services() { for s in $services; do [ -f "build/$s.sh" ] && bash "build/$s.sh" stop >/dev/null 2>&1; done; }
trap stop_services EXIT
for s in $services; do
  [ -f "build/$s.sh" ] || continue
  HRSUITE_FRESH=1 bash "build/$s.sh" start || { echo "$s did not start"; echo "0 passed, 1 failed"; exit 1; }
done
# The desktop programs' and 003's classes run in a process of their own: under Mono, once 002's tests start System.Web in
# a process, the settings the programs read (ConfigurationManager) go through the web host's configuration there.
programs="Part001Tests Part003Tests Part003JobsTests Part007Tests Part009Tests"
out=$(mktemp)
# Mono now and then leaves the runner idle after it has printed its summary: seen twice in about forty runs, the process
# left with its main thread, the thread pool's I/O selector and the finalizer, waiting, until a signal broke their wait (a
# SIGQUIT, whose handler prints the threads and goes on, and the runner ended at once). A runner still there a minute after
# its summary is sent SIGQUIT (its threads land in the output); one still there a minute later is ended, its results as printed.
run() {
  local log after=0; log=$(mktemp)
  mono "$runner" tests/HRSuite.Tests/bin/HRSuite.Tests.dll -noshadow "$@" >"$log" 2>&1 &
  local pid=$!
  tail -n +1 -f --pid="$pid" "$log" &
  while kill -0 "$pid" 2>/dev/null; do
    grep -q 'TEST EXECUTION SUMMARY' "$log" && after=$((after + 1))
    [ "$after" = 60 ] && { echo "runner still there a minute after its summary: SIGQUIT"; kill -QUIT "$pid"; }
    [ "$after" = 120 ] && { echo "runner still there: ended"; kill -9 "$pid"; }
    sleep 1
  done
  wait "$pid"; local status=$?
  wait; cat "$log" >>"$out"
  [ "$after" -lt 120 ] && return $status
  grep 'Total:' "$log" | tail -1 | grep -q 'Errors: 0, Failed: 0'
}
run $(for c in $programs; do printf -- '-class HRSuite.Tests.%s ' "$c"; done)
rc=$?
run $(for c in $programs; do printf -- '-noclass HRSuite.Tests.%s ' "$c"; done)
rc2=$?; [ "$rc" = 0 ] && rc=$rc2
lines=$(grep -E 'Total: [0-9]+' "$out")
if [ -z "$lines" ]; then echo "0 passed, 1 failed"; exit 1; fi
sum() { sed -E "s/.*$1: ([0-9]+).*/\1/" <<<"$lines" | awk '{ n += $1 } END { print n }'; }
total=$(sum Total); failed=$(sum Failed); errors=$(sum Errors); skipped=$(sum Skipped)
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
