#!/usr/bin/env bash
# Serves Site/ at http://127.0.0.1:8085/: fastcgi-mono-server4 on 127.0.0.1:9085 behind nginx (scripts/nginx.conf).
# Builds nothing (dotnet build MercadoLibre.slnx first). Does nothing for a part that already runs.
set -euo pipefail
cd "$(dirname "$0")/.."
run=/tmp/mercadolibre-site
mkdir -p "$run" Site/ImportExport Site/Log
chmod a+rwx Site/ImportExport Site/Log
alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
if ! alive "$run/mono.pid"; then
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/Site" /socket=tcp:127.0.0.1:9085 \
        > "$run/mono.log" 2>&1 < /dev/null &
    echo $! > "$run/mono.pid"
fi
alive "$run/nginx.pid" || nginx -p "$PWD" -c scripts/nginx.conf -e "$run/nginx-error.log"
for i in $(seq 1 120); do
    if [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8085/Admin/Pages/Login.aspx)" = 200 ]; then
        echo "Site: http://127.0.0.1:8085/Admin/Pages/Login.aspx"
        exit 0
    fi
    sleep 1
done
echo "The login page did not answer; see $run/mono.log and $run/nginx-error.log" >&2
exit 1
