#!/usr/bin/env bash
# The start command: builds, starts the stand-in servers on a free loopback port and then the
# player against them, with a fresh data folder (or the one given with --data DIR, to start again
# on the same device). Player commands come from standard input; the game log goes to standard
# output. The run folder keeps the settings the player used, the servers' log and their records.
set -euo pipefail
root="$(cd "$(dirname "$0")/../.." && pwd)"
data=""
if [ "${1:-}" = "--data" ]; then data="$2"; fi
dotnet build "$root/Client.sln" -nologo -v q -clp:ErrorsOnly >&2
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
run=$(mktemp -d "${TMPDIR:-/tmp}/client_run.XXXXXX")
data="${data:-$run/data}"
cp -r "$root/Assets/StreamingAssets" "$run/StreamingAssets"
sed -i "s/127\.0\.0\.1:8000/127.0.0.1:$port/g" "$run/StreamingAssets/"*.txt
dotnet "$root/stubs/Servers/bin/Debug/net10.0/Servers.dll" "$port" --assets "$root/Assets" --out "$run/server_out" > "$run/servers.log" 2>&1 &
servers=$!
trap 'kill $servers 2>/dev/null || true' EXIT
until grep -q "listening" "$run/servers.log" 2>/dev/null; do sleep 0.1; done
echo "run folder: $run, data folder: $data" >&2
dotnet "$root/stubs/Player/bin/Debug/net10.0/Player.dll" --assets "$root/Assets" --streaming "$run/StreamingAssets" --data "$data"
