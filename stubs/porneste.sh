#!/bin/sh
# Starts the launcher here with its stand-ins: builds, lays out a small release folder (the game
# stand-in, a game1.cfg, a data file, news in two languages), starts the update-server stand-in on
# 127.0.0.1 and SelsaVia.exe in a game folder whose evvivan_patch.cfg points at it.
# Usage: stubs/porneste.sh [launcher arguments]   (folder: $EVVIVAN_DEMO, port: $PORT)
set -e
cd "$(dirname "$0")/.."
D=${EVVIVAN_DEMO:-/tmp/evvivan2-demo}
PORT=${PORT:-8095}
dotnet build -v q -nologo stubs/ServerActualizari/ServerActualizari.csproj >/dev/null
dotnet build -v q -nologo stubs/Evvivan2/Evvivan2.csproj >/dev/null
dotnet build -v q -nologo SelsaVia/SelsaVia.csproj >/dev/null
rm -rf "$D"
mkdir -p "$D/release/data" "$D/joc"
cp stubs/Evvivan2/bin/Debug/net48/Evvivan2.exe SelsaVia/bin/Debug/net48/SelsaVia.exe "$D/release/"
cp SelsaVia/bin/Debug/net48/SelsaVia.exe "$D/joc/"
printf 'WIDTH\t\t\t1024\nHEIGHT\t\t\t768\nWINDOWED\t\t\t1\nMUSIC_VOLUME\t\t\t0.8\n' > "$D/release/game1.cfg"
head -c 3000000 /dev/urandom > "$D/release/data/lumea.dat"
printf 'en\t2026-12-01\tThe winter event starts on Friday.\nro\t2026-12-01\tEvenimentul de iarnă începe vineri.\n' > "$D/stiri.txt"
echo "URL=http://127.0.0.1:$PORT/" > "$D/joc/evvivan_patch.cfg"
mono stubs/ServerActualizari/bin/Debug/net48/ServerActualizari.exe "$D/release" "$PORT" "$D/stiri.txt" &
SERVER=$!
trap 'kill $SERVER' EXIT
cd "$D/joc"
mono SelsaVia.exe "$@"
