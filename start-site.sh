#!/usr/bin/env bash
# Starts the FlashBack site on http://127.0.0.1:$PORT (default 8080) with fastcgi-mono-server4
# (on $FCGI_PORT, default 9090) behind nginx, and stops both when it ends (Ctrl-C).
# SITE_DIR is the site folder, by default FlashBack.Web of this checkout, built.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${SITE_DIR:-$top/FlashBack.Web}" && pwd)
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
# The plain placeholder images that the pages name (16x16 GIFs), written where they are missing.
mkdir -p "$site/images"
while read -r name gif; do
  [ -f "$site/images/$name" ] || echo "$gif" | base64 -d > "$site/images/$name"
done <<'EOF'
Camera.gif R0lGODlhEAAQAPIEAE1NTVFRUbCwsPT09P///wAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAMxSLrc/jBCQMGQxA47q/eX4gUVSYWZJwwCuHzXVqHf2s5vqZ/5B/c+nGJALBqJmCQmAQA7
SlideShow.gif R0lGODlhEAAQAPMLAACAABKJEjabNmCwYIrFirHYsdHo0ej06O/37/b69v3+/f///wAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQscMlJq704XzCSnkBYfEsYCodmmkS2moGxvSZi0UA8ry22oioRieMh2UjIRQQAOw==
StopSlideShow.gif R0lGODlhEAAQAPECAP8AAP/v7////wAAACH5BAAAAAAALAAAAAAQABAAAAIhlI+py+1vgJwyLEqtwlMnXl2gh4AAeZhoNC7BC7/QTM8FADs=
begin.gif R0lGODlhEAAQAPMKAAAAAAEBASgoKFlZWYuLi7m5ud3d3e/v7/Ly8v39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQ3UMlJq704X3Aq4RY4DYBIiYhQmhNorGVXcQUch4d9z0dtIzjFCyY7yVKrYktJYkmcH6VEOtVkIgA7
bo.gif R0lGODlhEAAQAPECAP+lAP/57////wAAACH5BAAAAAAALAAAAAAQABAAAAIjlI+py50AY2ix2mmsBljse3xVJ0phyZ0libLrEcTyHDv2LRQAOw==
down.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQqUMlJq704662A/yBwUEMIDlZgAsFlrAZGhIQmfMKGfAhXAAWOZCQsGjkRADs=
empty.gif R0lGODlhEAAQAPAAAAAAAAAAACH5BAEAAAAALAAAAAAQABAAAAIOhI+py+0Po5y02ouzPgUAOw==
end.gif R0lGODlhEAAQAPMKAAAAAAEBASgoKFlZWYuLi7m5ud3d3e/v7/Ly8v39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQ4UMlJq704W0D22cBQAd8IAAIykeAJGBJrukChyBTtHviq270YDXYr5U6pldEnyi1jndFTMaVqNBEAOw==
left.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQtUMlJq7046znA2UYAeBoxjt+FCCd6Fe2ZVrH81qTKtvNl2pqQa6Po9DRH4iQCADs=
minus.gif R0lGODlhEAAQAPEDAAAAAODg4O/v7////yH5BAAAAAAALAAAAAAQABAAAAIxnI+pq+APnTixgmmk2FxIeilemJHIiA1fgoIjFKzq1XGyfLRlmt8WlPoBc7Ui4zgoAAA7
movie.gif R0lGODlhEAAQAPIEAAAAgBAQiO/v9/Dw+P///wAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAMsSLrc/jA2QKulYt0NsuKXJy3DEpxoeoqgJY5Eqah0wLaYhneL4P9AH2wYSQAAOw==
new.gif R0lGODlhEAAQAPIAAP8AAP8UFP8uLv8vL/+lpf/v7//39////yH5BAAAAAAALAAAAAAQABAAAAM2eLrc/vCQAGogz4jKqzDN1nUCQ4woplBoFywtCh7xWCh1N7P1q5w5lULUKjE0xVljwrlEnocEADs=
next.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQqUMlJq704XzA0BUBgeAoIEp4JCkimmgX2msc2x7bJuiaqgSIShySpEYkRADs=
plus.gif R0lGODlhEAAQAPEDAAAAAODg4O/v7////yH5BAAAAAAALAAAAAAQABAAAAI0nI+pq+APnTixgmmk2FxIelGTF2blEJIYeqafSULBy3ZAsNH6qJ+YCrI8VkLIqoPkMJaDAgA7
previous.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQtUMlJq7046znA2UYAeBoxjt+FCCd6Fe2ZVrH81qTKtvNl2pqQa6Po9DRH4iQCADs=
right.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQqUMlJq704XzA0BUBgeAoIEp4JCkimmgX2msc2x7bJuiaqgSIShySpEYkRADs=
up.gif R0lGODlhEAAQAPMKAAAAABwcHEZGRnR0dKGhocfHx+Tk5O/v7/T09P39/f///wAAAAAAAAAAAAAAAAAAACH5BAAAAAAALAAAAAAQABAAAAQuUMlJq704610LKBwCjMgmjICgEehIYEaLGlcgj4E13OhQ8a0D5UAsGoWcpFITAQA7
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
