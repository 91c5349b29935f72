#!/bin/sh
# Starts the add-in in the PowerPoint stand-in, with the Violet stand-in registered and the portal
# stand-in serving on this machine:  stubs/run.sh <presentation.xml> [<control id> ...]
# PORTAL_DATA names the portal's data folder (build/portal by default).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
[ -f "$root/build/PowerPoint/PowerPoint.exe" ] && [ -f "$root/build/Violet/ViOLET.exe" ] && [ -f "$root/build/Server/Server.exe" ] \
	|| dotnet build "$root/DrareNex.sln" -v q -nologo >&2
export MONO_IOMAP=all
mono "$root/build/Violet/ViOLET.exe" /regserver >/dev/null
data=${PORTAL_DATA:-$root/build/portal}
mkdir -p "$data"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mono "$root/build/Server/Server.exe" "$port" "$data" > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
export http_proxy=http://127.0.0.1:$port
sleep 1
mono "$root/build/PowerPoint/PowerPoint.exe" "$@"
