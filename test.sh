#!/usr/bin/env bash
# Installs Mono when missing, builds the library and its tests, runs every test under Mono
# and prints the closing line "N passed, N failed".
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1 || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libmono-sqlite4.0-cil >/dev/null || exit 1
fi
export MONO_IOMAP=all
for p in tests/DataSvrDLL.Tests stubs/AOLService examples/DataServerHost; do
    dotnet build "$p" -nologo -v q || exit 1
done
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
out=$(mktemp)
mono "$runner" tests/DataSvrDLL.Tests/bin/Debug/net48/DataSvrDLL.Tests.dll -noshadow -noappdomain "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
# The runner's summary: "=== TEST EXECUTION SUMMARY ===" then "<assembly>  Total: N, Errors: N, Failed: N, Skipped: N".
total=$(grep -o 'Total: [0-9]*' "$out" | tail -1 | grep -o '[0-9]*')
failed=$(grep -o 'Failed: [0-9]*' "$out" | tail -1 | grep -o '[0-9]*')
skipped=$(grep -o 'Skipped: [0-9]*' "$out" | tail -1 | grep -o '[0-9]*')
errors=$(grep -o 'Errors: [0-9]*' "$out" | tail -1 | grep -o '[0-9]*')
rm -f "$out"
total=${total:-0}; failed=${failed:-0}; skipped=${skipped:-0}; errors=${errors:-0}
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ] && [ "$errors" -eq 0 ]
