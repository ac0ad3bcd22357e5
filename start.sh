#!/bin/sh
# Starts the site on http://127.0.0.1:$PORT (8080 when unset): fastcgi-mono-server4 on $PORT+1 behind nginx.
# STORE is the SQLite file (db/store.db when unset), made from db/schema.sql when it is missing.
export STORE=$(realpath -m "${STORE:-$(dirname "$0")/db/store.db}")
cd "$(dirname "$0")" && root=$(pwd)
PORT=${PORT:-8080}
[ -f "$STORE" ] || sqlite3 "$STORE" < db/schema.sql || exit 1
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$((PORT + 1));
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT INT TERM
fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:$((PORT + 1)) &
nginx -p "$run" -c "$run/nginx.conf" -e "$run/error.log" &
wait
