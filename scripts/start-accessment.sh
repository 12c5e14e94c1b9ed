#!/bin/bash
# Starts the store-assessment application: its database with the schema, and the site
# (Accessment/src) on 127.0.0.1:8108 through nginx and fastcgi-mono-server4.
# Stop it with: scripts/web.sh stop accessment; scripts/db.sh stop
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
[ -f Accessment/src/bin/Accessment.dll ] || dotnet build Accessment/Accessment.csproj -nologo -v q
scripts/db.sh start
scripts/web.sh start accessment Accessment/src 8108 >/dev/null
echo "http://127.0.0.1:8108/Accessment/Service.aspx"
