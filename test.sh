#!/usr/bin/env bash
# The test command: installs Mono when it is missing, builds the solution, starts the stand-ins
# that the tests need, runs the tests under Mono and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

dotnet build GarsaTec.slnx

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/GarsaTec.Tests/bin/Debug/net48/GarsaTec.Tests.dll
