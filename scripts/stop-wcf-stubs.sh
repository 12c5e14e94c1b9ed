#!/bin/bash
# Stops the two WCF stand-ins (the database stays: others use it; scripts/db.sh stop).
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
"$ROOT/scripts/web.sh" stop sqldb
"$ROOT/scripts/web.sh" stop licenseserver
