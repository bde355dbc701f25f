#!/usr/bin/env bash
# Builds, starts the server stand-in and the game (Player), and stops both when the game quits or
# its frame count runs out.   ./start.sh [frames (default 450, 0: until the game quits)] [--no-server]
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Game.sln -nologo -v q
SERVER=""
if [ "${2:-}" != "--no-server" ]; then
  mono stubs/Server/bin/Debug/net48/Server.exe Resources stubs/Server &
  SERVER=$!
  trap 'kill $SERVER 2>/dev/null || true' EXIT
fi
mono Player/bin/Debug/net48/Player.exe --frames "${1:-450}" --data .player-data
