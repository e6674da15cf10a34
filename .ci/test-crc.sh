#!/usr/bin/env bash
# Builds the Windows Forms CRC calculator and its tests, runs them with mono under Xvfb.
set -uo pipefail
cd "$(dirname "$0")/.."

dotnet build 001_QuamerioNasCrc/src/CRC/CRC.csproj -nologo -v q || exit 1
dotnet build tests/CRC.Tests/CRC.Tests.csproj -nologo -v q || exit 1

packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')"
runner="${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log="$(mktemp)"
xvfb-run -a mono "$runner" tests/CRC.Tests/bin/Debug/net48/CRC.Tests.dll -nologo 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}

summary="$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$log" | tail -1)"
rm -f "$log"
if [ -z "$summary" ]
then
    echo "0 passed, 1 failed"
    exit 1
fi
num() { echo "$summary" | sed -E "s/.*$1: ([0-9]+).*/\1/"; }
total=$(num Total); errors=$(num Errors); failed=$(num Failed); skipped=$(num Skipped)
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $rc
