#!/bin/bash
# Starts the Cysania site at http://127.0.0.1:8080/ : builds the solution, copies the assemblies into
# site/bin, starts the SQL Server stand-in (fresh schema) on port 14330, fastcgi-mono-server4 on
# 127.0.0.1:9000 and nginx in front of it. Whatever runs from an earlier start is stopped first.
#   site/start.sh        start
#   site/start.sh stop   stop all of them
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$SITE")"
RUN="$ROOT/.run/site"

stop_pid() {
  [ -f "$1" ] || return 0
  local pid; pid="$(cat "$1")"
  if kill -0 "$pid" 2>/dev/null; then
    kill "$pid"
    for i in $(seq 40); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
  fi
  rm -f "$1"
}

stop_pid "$RUN/nginx.pid"
stop_pid "$RUN/fastcgi.pid"
[ -d "$ROOT/.run/site-db" ] && bash "$ROOT/stubs/SqlServer/run.sh" stop "$ROOT/.run/site-db"
if [ "$1" = stop ]; then echo "Cysania stopped."; exit 0; fi

# The schema is loaded fresh, so static pages and the search index of an earlier run go too.
find "$SITE" -name '*.html' ! -path "$SITE/admin/*" -delete
rm -rf "$SITE/cysania_searchIndexFile"

cd "$ROOT"
dotnet build Cysania.slnx
mkdir -p "$SITE/bin" "$RUN"
for p in CysaniaData CysaniaUIControls CysaniaAds; do cp "$p"/bin/Debug/net48/*.dll "$SITE/bin/"; done
bash stubs/SqlServer/run.sh 14330 .run/site-db

MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9000 \
  < /dev/null > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<EOF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp;
  proxy_temp_path $RUN/tmp;
  fastcgi_temp_path $RUN/tmp;
  uwsgi_temp_path $RUN/tmp;
  scgi_temp_path $RUN/tmp;
  server {
    listen 127.0.0.1:8080;
    root $SITE;
    location = / { return 302 /default.aspx; }
    location / {
      fastcgi_pass 127.0.0.1:9000;
      fastcgi_index default.aspx;
      fastcgi_param QUERY_STRING \$query_string;
      fastcgi_param REQUEST_METHOD \$request_method;
      fastcgi_param CONTENT_TYPE \$content_type;
      fastcgi_param CONTENT_LENGTH \$content_length;
      fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_param REQUEST_URI \$request_uri;
      fastcgi_param DOCUMENT_URI \$document_uri;
      fastcgi_param DOCUMENT_ROOT \$document_root;
      fastcgi_param SERVER_PROTOCOL \$server_protocol;
      fastcgi_param GATEWAY_INTERFACE CGI/1.1;
      fastcgi_param SERVER_SOFTWARE nginx;
      fastcgi_param REMOTE_ADDR \$remote_addr;
      fastcgi_param REMOTE_PORT \$remote_port;
      fastcgi_param SERVER_ADDR \$server_addr;
      fastcgi_param SERVER_PORT \$server_port;
      fastcgi_param SERVER_NAME \$server_name;
      fastcgi_param HTTP_HOST \$host:\$server_port;
    }
  }
}
EOF
mkdir -p "$RUN/tmp"
nohup nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" < /dev/null > /dev/null 2>&1 &
echo $! > "$RUN/nginx.pid"

# The first request compiles the site; the edit page then lays down the starting data (see admin/edit.aspx).
for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/admin/edit.aspx && break; sleep 1; done
curl -sf -o /dev/null http://127.0.0.1:8080/admin/edit.aspx || { echo "The site does not answer; see $RUN/fastcgi.log"; exit 1; }
echo "Cysania runs at http://127.0.0.1:8080/default.aspx (stop: site/start.sh stop)"
