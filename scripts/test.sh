#!/bin/bash
# Builds everything and runs every test on a clean Debian machine, as root, with no input:
# installs the missing Debian packages, builds the solution, starts MariaDB and the
# applications the tests call, runs dotnet test, and stops what it started.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
"$ROOT/scripts/install.sh"
dotnet build Enterprise.sln -nologo -v q
trap '"$ROOT/scripts/stop-payment.sh"; "$ROOT/scripts/stop-wcf-stubs.sh"; "$ROOT/scripts/web.sh" stop accessment; "$ROOT/scripts/db.sh" stop' EXIT
"$ROOT/scripts/start-accessment.sh"
"$ROOT/scripts/start-payment.sh"
"$ROOT/scripts/start-wcf-stubs.sh"
MONO_IOMAP=all dotnet test tests/Tests.csproj --no-build -nologo
