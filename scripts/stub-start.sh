#!/usr/bin/env bash
# Starts the MercadoLibre REST API stand-in (stubs/) on http://127.0.0.1:8090/ in the background.
# Usage: bash scripts/stub-start.sh [DATAFILE]   (default stubs/data.json; build first with dotnet build MercadoLibre.slnx)
set -euo pipefail
cd "$(dirname "$0")/.."
data=$(realpath "${1:-stubs/data.json}")
nohup mono stubs/bin/MercadoLibreApiStub.exe "$data" > stubs/bin/stub.log 2>&1 &
echo $! > stubs/bin/stub.pid
for i in $(seq 50); do
  curl -s -o /dev/null http://127.0.0.1:8090/ && exit 0
  sleep 0.2
done
echo "the stand-in did not answer on 127.0.0.1:8090; see stubs/bin/stub.log" >&2
exit 1
