#!/usr/bin/env bash
# Starts the GR module's database for the SQL Server stand-in: PostgreSQL 15 in its own cluster
# (created on first use, run as the postgres user) and the stand-in on 127.0.0.1, which creates
# the database afresh from src/renrato/db/renrato.sql (KEEP=1 keeps the existing one).
#   stubs/SqlServer/start-db.sh          start; prints the connection string
#   stubs/SqlServer/start-db.sh stop     stop what it started (by process id)
# Settings: RENRATO_DB_DIR (cluster and logs, default /tmp/renrato-db), PG_PORT (55432), SQL_PORT (14330).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
dir=${RENRATO_DB_DIR:-/tmp/renrato-db}
pg_port=${PG_PORT:-55432}
sql_port=${SQL_PORT:-14330}
bin=/usr/lib/postgresql/15/bin
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ "${1:-}" = stop ]; then
    [ -f "$dir/standin.pid" ] && kill "$(cat "$dir/standin.pid")" 2>/dev/null || true
    rm -f "$dir/standin.pid"
    [ -d "$dir/data" ] && as_postgres "$bin/pg_ctl" -D "$dir/data" -m fast stop >/dev/null 2>&1 || true
    exit 0
fi

if [ -f "$dir/standin.pid" ] && ps -p "$(cat "$dir/standin.pid")" -o args= 2>/dev/null | grep -q SqlServer.dll; then
    echo "SQL Server stand-in already running (log $dir/standin.log)"
    exit 0
fi
mkdir -p "$dir"
[ "$(id -u)" = 0 ] && chown postgres "$dir"
if [ ! -f "$dir/data/PG_VERSION" ]; then
    as_postgres "$bin/initdb" -D "$dir/data" -A trust -U postgres -E UTF8 >"$dir/initdb.log"
fi
if ! as_postgres "$bin/pg_ctl" -D "$dir/data" status >/dev/null 2>&1; then
    as_postgres "$bin/pg_ctl" -D "$dir/data" -w -l "$dir/postgres.log" \
        -o "-p $pg_port -k $dir -c listen_addresses=127.0.0.1" start >/dev/null
fi

dotnet build "$here/SqlServer.csproj" -nologo -v q >/dev/null
keep=""; [ "${KEEP:-}" = 1 ] && keep="--keep"
dotnet "$here/bin/Debug/SqlServer.dll" --port "$sql_port" --pg "Host=127.0.0.1;Port=$pg_port;Username=postgres" \
    --database renrato --script "$root/src/renrato/db/renrato.sql" $keep >"$dir/standin.log" 2>&1 &
echo $! >"$dir/standin.pid"
for _ in $(seq 60); do
    grep -q listening "$dir/standin.log" && break
    kill -0 "$(cat "$dir/standin.pid")" 2>/dev/null || { cat "$dir/standin.log"; exit 1; }
    sleep 1
done
echo "SQL Server stand-in: Data Source=127.0.0.1,$sql_port;Initial Catalog=renrato;User ID=sa;Password=sa (log $dir/standin.log)"
