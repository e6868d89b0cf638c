#!/usr/bin/env bash
# Serves ConnectionWebPartSample on this machine with its stand-ins (see README.md):
#   bash start.sh        installs what it lacks, builds, starts the site and prints its address
#   bash start.sh test   the same, then runs the tests
set -euo pipefail
cd "$(dirname "$0")"
state=/tmp/connectionwebpartsample
packages="mono-devel mono-fastcgi-server4 nginx-light krb5-kdc krb5-admin-server krb5-user"
if ! dpkg -s $packages > /dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi

# Stop what an earlier start left running.
for pid in $state/*.pid; do
    if [ -f "$pid" ]; then kill "$(cat "$pid")" 2> /dev/null || true; fi
done
sleep 1
mkdir -p $state

dotnet build src
dotnet build stubs/SqlServer

source stubs/kerberos/start.sh
nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll db/MyTestDB.sql > $state/sqlserver.log 2>&1 &
echo $! > $state/sqlserver.pid
nohup fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:9000 > $state/fastcgi.log 2>&1 &
echo $! > $state/fastcgi.pid
nginx -p "$PWD/" -c host/nginx.conf

# The page is compiled at its first request.
for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/ && break
    sleep 1
done
echo "ConnectionWebPartSample is served at http://127.0.0.1:8080/"

if [ "${1:-}" = test ]; then
    dotnet test tests
fi
