#!/usr/bin/env bash
# Serves a web part of the suite on 127.0.0.1: fastcgi-mono-server4 runs the site, nginx passes requests to it.
#   bash build/serve.sh start 002_ERPWeb 8080    start (the part folder holds Global.asax, Web.config, Views/ and bin/)
#   bash build/serve.sh stop 002_ERPWeb          stop it again
#   bash build/serve.sh status 002_ERPWeb        say whether it runs
# Everything it writes (nginx config, sockets, pid files, logs) goes to a temp dir; no system config is touched.
# Build the part first (dotnet build 002_ERPWeb/ERPWeb.csproj).
set -uo pipefail
cmd="${1:-}"; part="${2:-}"; port="${3:-8080}"
if [ -z "$cmd" ] || [ -z "$part" ]; then
  echo "usage: $0 start|stop|status PART_FOLDER [PORT]" >&2; exit 2
fi
root="$(cd "$(dirname "$0")/.." && pwd)"
site="$(cd "$root/${part%/}" 2>/dev/null && pwd)" || { echo "no such part: $part" >&2; exit 2; }
name="$(basename "$site")"
run="${SERVE_DIR:-${TMPDIR:-/tmp}/hrsuite-serve}/$name"

stop() {
  if [ -f "$run/nginx.pid" ]; then
    nginx -p "$run" -c "$run/nginx.conf" -s stop 2>/dev/null || kill "$(cat "$run/nginx.pid")" 2>/dev/null
  fi
  if [ -f "$run/fastcgi.pid" ]; then
    pid="$(cat "$run/fastcgi.pid")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$run/fastcgi.pid"
  fi
  rm -f "$run/fastcgi.sock"
}

case "$cmd" in
  stop)
    stop; echo "$name stopped"; exit 0 ;;
  status)
    if [ -f "$run/fastcgi.pid" ] && kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; then
      echo "$name running: $(cat "$run/url" 2>/dev/null)"; exit 0
    fi
    echo "$name not running"; exit 1 ;;
  start) ;;
  *) echo "unknown command: $cmd" >&2; exit 2 ;;
esac

[ -f "$site/Web.config" ] && [ -d "$site/bin" ] || { echo "$name: Web.config or bin/ missing (build the part first)" >&2; exit 1; }
stop
mkdir -p "$run/logs" "$run/tmp"

# The application: fastcgi-mono-server4 on a unix socket in the temp dir.
export MONO_IOMAP=all
# Its own temp dir: ASP.NET compiles pages under it, and copies of a site served side by side must not share that.
mkdir -p "$run/aspnet"
TMPDIR="$run/aspnet" nohup fastcgi-mono-server4 --applications="/:$site" --socket="unix:$run/fastcgi.sock" \
  --printlog --loglevels=Standard >"$run/logs/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
for _ in $(seq 1 60); do [ -S "$run/fastcgi.sock" ] && break; sleep 0.5; done
[ -S "$run/fastcgi.sock" ] || { echo "$name: fastcgi-mono-server4 did not start, see $run/logs/fastcgi.log" >&2; cat "$run/logs/fastcgi.log" >&2; stop; exit 1; }
chmod 666 "$run/fastcgi.sock"

# nginx in front, on 127.0.0.1 only.
cat >"$run/nginx.conf" <<EOF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/logs/error.log;
events { worker_connections 64; }
http {
  access_log $run/logs/access.log;
  client_body_temp_path $run/tmp/body;
  fastcgi_temp_path $run/tmp/fastcgi;
  proxy_temp_path $run/tmp/proxy;
  scgi_temp_path $run/tmp/scgi;
  uwsgi_temp_path $run/tmp/uwsgi;
  client_max_body_size 50m;
  # The views send the anti-forgery token as the header __RequestVerificationToken; nginx drops underscored headers by default.
  underscores_in_headers on;
  server {
    listen 127.0.0.1:$port;
    server_name 127.0.0.1;
    root $site;
    # As ASP.NET's host: App_Data and bin are never served (*.config files the site itself refuses).
    location ~* ^/(app_data|bin)(/|\$) { return 404; }
    location / {
      fastcgi_pass unix:$run/fastcgi.sock;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_read_timeout 300;
    }
  }
}
EOF
nginx -p "$run" -c "$run/nginx.conf" -e "$run/logs/error.log" || { echo "$name: nginx did not start, see $run/logs/error.log" >&2; stop; exit 1; }
echo "http://127.0.0.1:$port/" >"$run/url"
echo "$name serving on http://127.0.0.1:$port/ (logs: $run/logs)"
