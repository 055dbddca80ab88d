#!/usr/bin/env bash
# Starts the program: lays it out like an installed copy (<install>/scanner/, with the Mono
# runtime copied in as its executable, so that UpdateManager finds <install>), starts the server
# stand-in on loopback, then the player, and stops the server when the player ends.
# Settings: SCANNER_INSTALL (default ./install), SCANNER_PORT (8765, the port in CommonData),
# SCANNER_INBOX (./inbox), SCANNER_UPDATES (./updates), PLAYER_DATA (~/.local/share/scanner).
set -eu
root=$(cd "$(dirname "$0")" && pwd)
install=${SCANNER_INSTALL:-$root/install}
port=${SCANNER_PORT:-8765}
[ -f "$root/build/Player.exe" ] || dotnet build "$root/player/Player.csproj" -v q -nologo >&2
[ -f "$root/build/Server.exe" ] || dotnet build "$root/stubs/Server/Server.csproj" -v q -nologo >&2
mkdir -p "$install/scanner"
cp "$(readlink -f "$(command -v mono)")" "$install/scanner/scanner"
cp "$root"/build/*.dll "$root"/build/Player.exe* "$install/scanner/"
log=$(mktemp)
mono "$root/build/Server.exe" --port "$port" --inbox "${SCANNER_INBOX:-$root/inbox}" \
  --updates "${SCANNER_UPDATES:-$root/updates}" > >(tee "$log" >&2) &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
for _ in $(seq 100); do grep -q listening "$log" && break; sleep 0.1; done
cd "$install/scanner"
MONO_IOMAP=all ./scanner Player.exe "$@"
