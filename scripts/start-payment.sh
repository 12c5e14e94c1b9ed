#!/bin/bash
# Starts the payment web service (testweb) with what it needs: the database (scripts/db.sh, which loads
# testweb/schema.sql into selrito), the WeChat Pay stand-in (stubs/WxPay) on 127.0.0.1:8109, the other
# channels' stand-in (stubs/Channels) on 127.0.0.1:8110, and the service on 127.0.0.1:8105. Builds both web roots and makes the WX merchant's client certificate
# (testweb/src/testweb/cert/apiclient_cert.p12, password = mch_id; never committed) when missing.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
scripts/db.sh start
CERT=testweb/src/testweb/cert
if [ ! -f "$CERT/apiclient_cert.p12" ]; then
  mkdir -p "$CERT" .run/cert
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=1900000109/O=WxPay stand-in" \
    -keyout .run/cert/apiclient_key.pem -out .run/cert/apiclient_cert.pem 2>/dev/null
  openssl pkcs12 -export -in .run/cert/apiclient_cert.pem -inkey .run/cert/apiclient_key.pem -passout pass:1900000109 \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out "$CERT/apiclient_cert.p12"
fi
dotnet build stubs/WxPay/WxPay.csproj -nologo -v q
dotnet build stubs/Channels/Channels.csproj -nologo -v q
dotnet build testweb/testweb.csproj -nologo -v q
scripts/web.sh start wxpay stubs/WxPay 8109
scripts/web.sh start channels stubs/Channels 8110
scripts/web.sh start testweb testweb/src/testweb 8105
echo "http://127.0.0.1:8105/SelriToV2.asmx"
