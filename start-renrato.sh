#!/usr/bin/env bash
# Starts the GR module: its database (PostgreSQL and the SQL Server stand-in), the application
# (src/renrato) under fastcgi-mono-server4, and nginx on 127.0.0.1; prints the sign-in address.
#   ./start-renrato.sh          start
#   ./start-renrato.sh stop     stop what it started (by process id)
# Settings: WEB_PORT (8090), FCGI_PORT (9090), RENRATO_WEB_DIR (logs and pids, default /tmp/renrato-web).
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dir=${RENRATO_WEB_DIR:-/tmp/renrato-web}
web_port=${WEB_PORT:-8090}
fcgi_port=${FCGI_PORT:-9090}

if [ "${1:-}" = stop ]; then
    [ -f "$dir/nginx.pid" ] && kill "$(cat "$dir/nginx.pid")" 2>/dev/null || true
    [ -f "$dir/fastcgi.pid" ] && kill "$(cat "$dir/fastcgi.pid")" 2>/dev/null || true
    rm -f "$dir/fastcgi.pid"
    "$root/stubs/SqlServer/start-db.sh" stop
    exit 0
fi

if [ -f "$dir/fastcgi.pid" ] && ps -p "$(cat "$dir/fastcgi.pid")" -o args= 2>/dev/null | grep -q fastcgi-mono-server; then
    echo "renrato GR module already running: sign in at http://127.0.0.1:$web_port/login.axd?user=<name>"
    exit 0
fi
mkdir -p "$dir/tmp"
dotnet build "$root/src/renrato/renrato.csproj" -nologo -v q >/dev/null
dotnet build "$root/stubs/SignIn/SignIn.csproj" -nologo -v q >/dev/null
"$root/stubs/SqlServer/start-db.sh" >/dev/null

fastcgi-mono-server4 /applications=/:"$root/src/renrato" /socket=tcp:127.0.0.1:"$fcgi_port" >"$dir/fastcgi.log" 2>&1 &
echo $! >"$dir/fastcgi.pid"

cat >"$dir/nginx.conf" <<CONF
user root;
worker_processes 1;
pid $dir/nginx.pid;
error_log $dir/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $dir/nginx-access.log;
    client_body_temp_path $dir/tmp/body;
    fastcgi_temp_path $dir/tmp/fastcgi;
    proxy_temp_path $dir/tmp/proxy;
    uwsgi_temp_path $dir/tmp/uwsgi;
    scgi_temp_path $dir/tmp/scgi;
    server {
        listen 127.0.0.1:$web_port;
        root $root/src/renrato;
        location ~ ^/(bin|obj|db)/ { deny all; }
        location / {
            index default.aspx;
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_index default.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -c "$dir/nginx.conf" -p "$dir"

for _ in $(seq 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$web_port/login.axd" && break
    sleep 1
done
echo "renrato GR module: sign in at http://127.0.0.1:$web_port/login.axd?user=<name>"
