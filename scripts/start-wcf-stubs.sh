#!/bin/bash
# Starts the stand-ins of the two WCF client libraries' servers: the SQL-over-WCF service (stubs/SqlDB, for
# SqlDB) on 127.0.0.1:8111 with the database it queries (scripts/db.sh), and the licence server
# (stubs/LicenseServer, for LicenseCheck) on 127.0.0.1:8112. Builds them when missing; prints both addresses.
# Stop them with scripts/stop-wcf-stubs.sh (the database stays: scripts/db.sh stop).
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
[ -f stubs/SqlDB/bin/SqlDBOperation.dll ] || dotnet build stubs/SqlDB/SqlDBOperation.csproj -nologo -v q
[ -f stubs/LicenseServer/bin/LicenseServer.dll ] || dotnet build stubs/LicenseServer/LicenseServer.csproj -nologo -v q
scripts/db.sh start
scripts/web.sh start sqldb stubs/SqlDB 8111 >/dev/null
scripts/web.sh start licenseserver stubs/LicenseServer 8112 >/dev/null
echo "http://127.0.0.1:8111/SqlDB.svc"
echo "http://127.0.0.1:8112/TT_Check_V2.svc"
