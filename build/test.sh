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
out=$(mktemp)
mono "$runner" tests/HRSuite.Tests/bin/HRSuite.Tests.dll -noshadow 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
line=$(grep -E 'Total: [0-9]+' "$out" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
if [ -z "$line" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
