#!/usr/bin/env bash
# Stops the MercadoLibre REST API stand-in started by scripts/stub-start.sh.
cd "$(dirname "$0")/.."
[ -f stubs/bin/stub.pid ] && kill "$(cat stubs/bin/stub.pid)" 2>/dev/null
rm -f stubs/bin/stub.pid
