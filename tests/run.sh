#!/usr/bin/env bash
# Builds the tool and its tests, then runs the tests under Mono with HKLM (MONO_REGISTRY_PATH) and HKCU ($HOME)
# in new temp folders. Prints "N passed, F failed" and fails when a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/PEAddInDeployment.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
registry=$(mktemp -d)
home=$(mktemp -d)
output="$home/xunit.out"
status=0
MONO_REGISTRY_PATH="$registry" HOME="$home" mono "$runner" tests/bin/Debug/net48/PEAddInDeployment.Tests.dll -noshadow \
    | tee "$output" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$output" | tail -1)
read -r total errors failed skipped <<< "$(echo "$summary" | tr -cs '0-9' ' ')"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
rm -rf "$registry" "$home"
[ -n "$summary" ] && [ "$status" -eq 0 ] && [ "$((errors + failed))" -eq 0 ]
