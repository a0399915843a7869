#!/usr/bin/env bash
# Stops what site-start.sh started: nginx and fastcgi-mono-server4.
cd "$(dirname "$0")/.."
run=/tmp/mercadolibre-site
for p in nginx mono; do
    if [ -f "$run/$p.pid" ] && kill -0 "$(cat "$run/$p.pid")" 2>/dev/null; then
        pid=$(cat "$run/$p.pid")
        kill "$pid"
        for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    fi
    rm -f "$run/$p.pid"
done
