#!/usr/bin/env bash
# Starts the local backends in the background: json-server (Azure Mobile Apps) on 127.0.0.1:3000 and
# azurite-blob (Azure blob storage) on 127.0.0.1:10000, data in /tmp/melsavex-serve. Usage: bash stubs/serve.sh [stop]
cd "$(dirname "$0")"
RUN=/tmp/melsavex-serve
[ -f $RUN/pids ] && kill $(cat $RUN/pids) 2>/dev/null && sleep 1
rm -rf $RUN
[ "$1" = stop ] && exit 0
[ -d node_modules ] || npm ci --silent || exit 1
mkdir -p $RUN && cp db.json $RUN/db.json   # json-server rewrites its file on POST/PATCH: serve a copy
node_modules/.bin/json-server $RUN/db.json --id Id --routes routes.json --host 127.0.0.1 --port 3000 --quiet > $RUN/json-server.log 2>&1 &
echo $! > $RUN/pids
node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --skipApiVersionCheck --disableTelemetry --location $RUN/azurite --silent > $RUN/azurite.log 2>&1 &
echo $! >> $RUN/pids
for i in $(seq 60); do
  curl -s -o /dev/null http://127.0.0.1:3000/tables/NgEvent && curl -s -o /dev/null http://127.0.0.1:10000/ &&
    { echo "json-server :3000, azurite-blob :10000 running (logs in $RUN)"; exit 0; }
  sleep 0.5
done
echo "servers did not answer; logs in $RUN" >&2; exit 1
