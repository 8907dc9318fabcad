#!/usr/bin/env bash
# Builds if needed, makes the database from the project's SQL when it is missing, and serves the
# screen through fastcgi-mono-server4 behind nginx on 127.0.0.1 (PORT, default 8080).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
ROOT=$PWD/src
[ -f src/bin/Security.dll ] || dotnet build src/Security.csproj -v q
mkdir -p src/App_Data
[ -f src/App_Data/Security.db ] || cat stubs/framework.sql src/tables.sql src/data.sql | sqlite3 src/App_Data/Security.db
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT;
    location / {
      fastcgi_pass 127.0.0.1:$((PORT + 1));
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:$((PORT + 1)) > "$RUN/mono.log" 2>&1 &
nginx -c "$RUN/nginx.conf"
echo "Serving http://127.0.0.1:$PORT/UID02130A.aspx?ZZLiveBlock=DEMO (logs in $RUN; stop: kill $! and nginx -c $RUN/nginx.conf -s stop)"
