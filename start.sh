#!/bin/bash
# Builds the site and serves it at http://127.0.0.1:8080/RmhStoreApp.aspx until stopped:
# fastcgi-mono-server4 on 127.0.0.1:9000, run from the working folder run/, behind nginx.
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
mkdir -p run
cd run
trap 'kill $(jobs -p) 2>/dev/null' EXIT
nginx -p "$PWD" -c "$PWD/../nginx.conf" -e stderr &
fastcgi-mono-server4 --applications=/:"$PWD/../src" --socket=tcp:127.0.0.1:9000 &
wait
