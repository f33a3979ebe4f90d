#!/usr/bin/env bash
# Builds everything, starts what the tests need in a fresh run folder, runs all tests under Mono
# and ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
ROOT=$(pwd)
if ! dotnet build VisualGroups.slnx -nologo -v q -clp:ErrorsOnly; then echo "0 passed, 1 failed"; exit 1; fi
export VG_RUN="$ROOT/.run"
scripts/stack.sh stop >/dev/null 2>&1
rm -rf "$VG_RUN"
source scripts/settings.sh
scripts/stack.sh start web || { scripts/stack.sh stop; echo "0 passed, 1 failed"; exit 1; }
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# Mono's runner sometimes stays alive after "Finished:" and its summary (idle timers, or spinning in its timer thread): it then gets 20 s to end
mono "$RUNNER" tests/VisualGroups.Tests/bin/VisualGroups.Tests/VisualGroups.Tests.dll -parallel none -noshadow -verbose > "$VG_RUN/tests.log" 2>&1 &
runner=$!
tail -f --pid=$runner "$VG_RUN/tests.log" &
for i in $(seq 1 1800); do
  kill -0 $runner 2>/dev/null || break
  grep -q 'Finished: ' "$VG_RUN/tests.log" && { for j in $(seq 1 20); do kill -0 $runner 2>/dev/null && sleep 1; done; break; }
  sleep 1
done
kill $runner 2>/dev/null; wait $runner 2>/dev/null
scripts/stack.sh stop >/dev/null 2>&1
summary=$(grep -E 'Total: [0-9]+' "$VG_RUN/tests.log" | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/'); errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
# Mono sometimes crashes while unloading the tests' AppDomain, after "Finished:" and before the summary: count the tests' own lines
if [ -z "$summary" ] && grep -q 'Finished: ' "$VG_RUN/tests.log"; then
  total=$(grep -c '\[FINISHED\]' "$VG_RUN/tests.log"); failed=$(grep -c '\[FAIL\]' "$VG_RUN/tests.log"); errors=0; skipped=0
elif [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ $((failed + errors)) -eq 0 ]
