#!/usr/bin/env bash
# Starts the FlashBack site on http://127.0.0.1:$PORT (default 8080) with fastcgi-mono-server4
# (on $FCGI_PORT, default 9090) behind nginx, and stops both when it ends (Ctrl-C).
# SITE_DIR is the site folder, by default 008_FlashBackWeb of this checkout, built.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${SITE_DIR:-$top/008_FlashBackWeb}" && pwd)
port=${PORT:-8080}
fcgi=${FCGI_PORT:-9090}
data=$site/App_Data
mkdir -p "$site/config" "$site/Originals" "$site/Thumbnails" "$site/Slides" \
  "$data/eventlog" "$data/iislogs" "$data/mail" "$data/nginx"
cat > "$data/nginx/nginx.conf" <<EOF
user root; worker_processes 1; pid $data/nginx/nginx.pid; error_log $data/nginx/error.log; daemon off;
events { worker_connections 64; }
http { access_log off; client_body_temp_path $data/nginx/body; fastcgi_temp_path $data/nginx/fastcgi;
  proxy_temp_path $data/nginx/proxy; uwsgi_temp_path $data/nginx/uwsgi; scgi_temp_path $data/nginx/scgi;
  server { listen 127.0.0.1:$port; root $site;
    location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi; } } }
EOF
# The settings' relative paths (INDEX_CATALOG, LogFilePath, the mail pickup folder) are taken
# from the site folder.
cd "$site"
export MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:$data/eventlog
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
fpid=$!
nginx -c "$data/nginx/nginx.conf" &
npid=$!
trap 'exit 0' INT TERM
trap 'kill $fpid $npid 2>/dev/null || true; wait' EXIT
echo "FlashBack is on http://127.0.0.1:$port/ (Ctrl-C stops it)"
wait
