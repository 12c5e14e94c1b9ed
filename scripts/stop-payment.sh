#!/bin/bash
# Stops the payment web service and the channels' stand-ins (the database stays: others use it; scripts/db.sh stop).
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
"$ROOT/scripts/web.sh" stop testweb
"$ROOT/scripts/web.sh" stop wxpay
"$ROOT/scripts/web.sh" stop channels
