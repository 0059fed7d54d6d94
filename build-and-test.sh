#!/usr/bin/env bash
# Builds every project of the solution, then runs all tests under Mono; the last line is "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Brasatro.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" bin/Tests/Debug/Brasatro.Tests.dll -noshadow -parallel none | tee bin/test-output.txt
summary=$(grep -E "^\s*=== TEST EXECUTION SUMMARY ===" -A2 bin/test-output.txt | grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" | tail -1)
total=$(echo "$summary" | sed -E 's/Total: ([0-9]+).*/\1/'); errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$summary" ] || { total=0; errors=1; failed=0; skipped=0; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$((failed + errors))" -eq 0 ]
