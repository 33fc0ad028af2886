#!/usr/bin/env bash
# Builds everything and runs all tests under Mono; ends with the line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build RalraRex.slnx -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" out/tests/RalraRex.Tests.dll -noshadow -parallel none "$@" | tee out/test.log
rc=${PIPESTATUS[0]}
summary=$(grep -aE 'Total: [0-9]+' out/test.log | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$summary" ] || { echo "0 passed, 0 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ] || exit 1
