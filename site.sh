#!/usr/bin/env bash
# Starts (or stops) the host web application stand-in with the module on nginx and
# fastcgi-mono-server4, and the export service replacement serving the sample old site.
# Usage: ./site.sh start|stop. Ports: SITE_PORT (8090), EXPORT_PORT (8091), FASTCGI_PORT (8092).
set -euo pipefail
cd "$(dirname "$0")"
SITE_PORT=${SITE_PORT:-8090}
EXPORT_PORT=${EXPORT_PORT:-8091}
FASTCGI_PORT=${FASTCGI_PORT:-8092}
run=$PWD/.site
www=$run/www

stop() {
    for pidfile in "$run"/*.pid; do
        if [ -f "$pidfile" ]; then
            kill "$(cat "$pidfile")" 2>/dev/null || true
            rm -f "$pidfile"
        fi
    done
}

case "${1:-start}" in
    stop) stop; echo "Stopped."; exit 0 ;;
    start) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac

for tool in mono fastcgi-mono-server4 nginx curl; do
    if ! command -v "$tool" > /dev/null; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light curl > /dev/null
        break
    fi
done
dotnet build stubs/Host/Host.csproj -nologo -v q
dotnet build stubs/ExportService/ExportService.csproj -nologo -v q
rm -rf "$www" "$run/tmp"
mkdir -p "$www/bin" "$www/App_Data/Sitefinity/Logs" "$run/tmp"
chmod 777 "$run/tmp"
cp stubs/Host/bin/Debug/net48/*.dll "$www/bin/"
cp stubs/Host/Web.config stubs/Host/Global.asax stubs/Host/Backend.aspx src/MigrationService.svc "$www/"

export_dir=stubs/ExportService/bin/Debug/net48
mono "$export_dir/ExportService.exe" "$export_dir/sample-site.json" "http://127.0.0.1:$EXPORT_PORT/" > "$run/export.log" 2>&1 &
echo $! > "$run/export.pid"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$www/" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    server {
        listen 127.0.0.1:$SITE_PORT;
        root $www;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"

for i in $(seq 1 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$SITE_PORT/Backend.aspx" && break
    sleep 2
done
echo "Backend page:        http://127.0.0.1:$SITE_PORT/Backend.aspx"
echo "Source site address: http://127.0.0.1:$EXPORT_PORT/"
echo "Stop with: ./site.sh stop"
