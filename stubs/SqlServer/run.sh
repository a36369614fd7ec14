#!/bin/bash
# Stands in for SQL Server for the Cysania code: starts MariaDB (own socket, no network), loads the
# schema fresh into database cysania, and starts the TDS stand-in that hands the work on to MariaDB.
#   run.sh TDS_PORT DATA_DIR    start (again: schema reloaded fresh, stand-in restarted)
#   run.sh stop DATA_DIR        stop both
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"

stop_pid() {
  local f="$1" pid
  [ -f "$f" ] || return 0
  pid="$(cat "$f")"
  if kill -0 "$pid" 2>/dev/null; then
    kill "$pid"
    for i in $(seq 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  fi
  rm -f "$f"
}

if [ "$1" = stop ]; then
  DATA="$(cd "$2" && pwd)"
  stop_pid "$DATA/sqlserver.pid"
  stop_pid "$DATA/mariadb.pid"
  exit 0
fi

PORT="$1"
mkdir -p "$2"
DATA="$(cd "$2" && pwd)"
SOCK="$DATA/mysql.sock"
SQL="mariadb --socket=$SOCK -u root --default-character-set=utf8mb4"

if [ ! -d "$DATA/db/mysql" ]; then
  mariadb-install-db --user=root --datadir="$DATA/db" > "$DATA/install.log" 2>&1
fi
if ! { [ -f "$DATA/mariadb.pid" ] && kill -0 "$(cat "$DATA/mariadb.pid")" 2>/dev/null; }; then
  mariadbd --user=root --datadir="$DATA/db" --socket="$SOCK" --skip-networking \
    --pid-file="$DATA/mariadb.pid" < /dev/null > "$DATA/mariadb.log" 2>&1 &
  echo $! > "$DATA/mariadb.pid"
fi
for i in $(seq 60); do mariadb-admin --socket="$SOCK" -u root ping > /dev/null 2>&1 && break; sleep 0.5; done
mariadb-admin --socket="$SOCK" -u root ping > /dev/null

$SQL -e "DROP DATABASE IF EXISTS cysania; CREATE DATABASE cysania CHARACTER SET utf8mb4;"
if [ -f "$ROOT/CysaniaData/sql/cysania.sql" ]; then $SQL cysania < "$ROOT/CysaniaData/sql/cysania.sql"; fi
$SQL cysania < "$HERE/aspnet.sql"

DLL="$HERE/bin/Release/net10.0/SqlServer.dll"
if [ ! -f "$DLL" ] || [ "$HERE/Program.cs" -nt "$DLL" ]; then
  dotnet build "$HERE/SqlServer.csproj" -c Release > "$DATA/build.log" 2>&1 || { cat "$DATA/build.log"; exit 1; }
fi
stop_pid "$DATA/sqlserver.pid"
nohup dotnet "$DLL" "$PORT" "Server=$SOCK;Protocol=Unix;User ID=root;Database=cysania" < /dev/null > "$DATA/sqlserver.log" 2>&1 &
echo $! > "$DATA/sqlserver.pid"
for i in $(seq 60); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && exit 0; sleep 0.5; done
cat "$DATA/sqlserver.log"
exit 1
