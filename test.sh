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

# start PORT COMMAND...: runs a stand-in in the background, logging to stubs/PORT.log, and waits
# until it listens on PORT.
start() {
    local port=$1
    shift
    "$@" > "stubs/$port.log" 2>&1 &
    pids+=($!)
    for _ in $(seq 1 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "stand-in on port $port did not start" >&2
    return 1
}

# SQL Server stand-ins: a server with memory-optimized tables, and an older one without them.
sqlserver=stubs/SqlServer/bin/Debug/net10.0
start 1433 dotnet $sqlserver/SqlServerStandIn.dll 1433 $sqlserver/server.sql
start 14330 dotnet $sqlserver/SqlServerStandIn.dll 14330 $sqlserver/older-server.sql

# The maker's web pages: stand-in pages served on this machine, at the addresses in src/App.config.
start 8765 python3 -m http.server --bind 127.0.0.1 8765 --directory stubs/pages

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/GarsaTec.Tests/bin/Debug/net48/GarsaTec.Tests.dll
