#!/bin/bash
# Builds and starts the site, runs the tests in tests/ against it, then stops it.
set -e
cd "$(dirname "$0")"
dotnet build tests -nologo -v q
rm -f src/store/*.rmh
setsid ./start.sh > start.log 2>&1 &
site=$!
trap 'kill -- -$site' EXIT
for i in $(seq 180)
do
	curl -sf -o /dev/null http://127.0.0.1:8080/RmhStoreApp.aspx && break
	sleep 1
done
dotnet test tests --no-build
