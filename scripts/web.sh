#!/usr/bin/env bash
# Starts/stops the web application: fastcgi-mono-server4 (Mono's ASP.NET host) behind nginx on 127.0.0.1:8080.
# The site folder is site/; its bin/ gets the built web assembly and its dependencies.
set -u
cd "$(dirname "$0")/.."
ROOT=$(pwd)
source scripts/settings.sh
PORT=$VG_WEB_PORT
case "${1:-start}" in
  start)
    mkdir -p site/bin "$VG_RUN/nginx"
    cp VisualGroups/bin/VisualGroups/*.dll site/bin/
    cat > "$VG_RUN/nginx/nginx.conf" <<CONF
pid $VG_RUN/nginx/nginx.pid;
error_log $VG_RUN/logs/nginx-error.log;
events {}
http {
  include /etc/nginx/mime.types;
  access_log $VG_RUN/logs/nginx-access.log;
  client_body_temp_path $VG_RUN/nginx; fastcgi_temp_path $VG_RUN/nginx; proxy_temp_path $VG_RUN/nginx;
  uwsgi_temp_path $VG_RUN/nginx; scgi_temp_path $VG_RUN/nginx;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/site;
    location ~ \.(aspx|axd) { include /etc/nginx/fastcgi_params; fastcgi_pass 127.0.0.1:$VG_FCGI_PORT;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_param PATH_INFO ""; }
    location /avatars/ { alias $VG_RUN/install/iisfiles/avatars/; }
    location / { try_files \$uri =404; }
  }
}
CONF
    MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:$ROOT/site --socket=tcp:127.0.0.1:$VG_FCGI_PORT \
      --loglevels=Error > "$VG_RUN/logs/fastcgi.log" 2>&1 &
    echo $! > "$VG_RUN/fastcgi.pid"
    nginx -c "$VG_RUN/nginx/nginx.conf" || exit 1
    for i in $(seq 1 60); do
      code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/ecrvg.aspx?rid=9398517249&function=6") && [ "$code" != 000 ] && [ "$code" != 502 ] && break
      sleep 1
    done
    echo "VisualGroups: http://127.0.0.1:$PORT/adminvg.aspx"
    ;;
  stop)
    [ -f "$VG_RUN/nginx/nginx.pid" ] && nginx -c "$VG_RUN/nginx/nginx.conf" -s stop 2>/dev/null
    [ -f "$VG_RUN/fastcgi.pid" ] && kill $(cat "$VG_RUN/fastcgi.pid") 2>/dev/null
    rm -f "$VG_RUN/fastcgi.pid"
    ;;
esac
exit 0
