#!/bin/bash
# Installs the Debian packages the build, the database and the hosting need, where missing.
PKGS="mono-complete mariadb-server odbc-mariadb unixodbc nginx-light mono-fastcgi-server4 curl openssl"
MISSING=""
for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || MISSING="$MISSING $p"; done
if [ -n "$MISSING" ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $MISSING || exit 1
fi
