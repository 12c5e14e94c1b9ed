#!/bin/bash
# Hosts an ASP.NET web root under Mono: nginx on 127.0.0.1:$PORT in front of
# fastcgi-mono-server4 on 127.0.0.1:$((PORT+1000)).
#   scripts/web.sh start NAME WEBROOT PORT    scripts/web.sh stop NAME
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run/$2"
case "$1" in
start)
  WEB="$(cd "$3" && pwd)"; PORT="$4"; FCGI=$((PORT + 1000))
  "$0" stop "$2"
  mkdir -p "$RUN"
  cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy; uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $WEB;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$FCGI;
    }
  }
}
CONF
  (cd "$WEB" && MONO_IOMAP=all exec fastcgi-mono-server4 /applications=/:"$WEB" \
     /socket=tcp:127.0.0.1:$FCGI /printlog=False > "$RUN/fastcgi.log" 2>&1) & echo $! > "$RUN/fastcgi.pid"
  nginx -c "$RUN/nginx.conf" -p "$RUN"
  for i in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/")" != 502 ] && break; sleep 0.5
  done
  echo "$2 on http://127.0.0.1:$PORT/" ;;
stop)
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill -9 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid" ;;
*) echo "usage: $0 start NAME WEBROOT PORT | stop NAME"; exit 2 ;;
esac
