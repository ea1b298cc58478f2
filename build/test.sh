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
mono "$runner" tests/HRSuite.Tests/bin/HRSuite.Tests.dll -noshadow $(for c in $programs; do printf -- '-class HRSuite.Tests.%s ' "$c"; done) 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
mono "$runner" tests/HRSuite.Tests/bin/HRSuite.Tests.dll -noshadow $(for c in $programs; do printf -- '-noclass HRSuite.Tests.%s ' "$c"; done) 2>&1 | tee -a "$out"
rc2=${PIPESTATUS[0]}; [ "$rc" = 0 ] && rc=$rc2
lines=$(grep -E 'Total: [0-9]+' "$out")
if [ -z "$lines" ]; then echo "0 passed, 1 failed"; exit 1; fi
sum() { sed -E "s/.*$1: ([0-9]+).*/\1/" <<<"$lines" | awk '{ n += $1 } END { print n }'; }
total=$(sum Total); failed=$(sum Failed); errors=$(sum Errors); skipped=$(sum Skipped)
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
