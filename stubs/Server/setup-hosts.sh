#!/usr/bin/env bash
# Stand-in for the media server, cloud API and web hosts: points the host names the application
# uses at this machine (/etc/hosts) and makes a self-signed certificate for them, trusted by the
# system (and so by .NET and curl), in stubs/Server/cert (server.crt, server.key). Idempotent; run
# as root.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
names="cloud.mediacenter.example alerts.example updates.example downloads.mediacenter.example media-storage.example mediacloud.example cdn.media.example"
line="127.0.0.1 $names"

grep -qxF "$line" /etc/hosts || echo "$line" >> /etc/hosts

cert="$here/cert"
trusted=/usr/local/share/ca-certificates/server-stand-in.crt
mkdir -p "$cert"
if [ ! -s "$cert/server.crt" ] || [ ! -s "$cert/server.key" ]; then
  san="$(printf 'DNS:%s,' $names)IP:127.0.0.1"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Server stand-in" \
    -addext "subjectAltName=$san" -addext "extendedKeyUsage=serverAuth" \
    -keyout "$cert/server.key" -out "$cert/server.crt" 2>/dev/null
  chmod 644 "$cert/server.key"
fi
if ! cmp -s "$cert/server.crt" "$trusted"; then
  mkdir -p "$(dirname "$trusted")"
  cp "$cert/server.crt" "$trusted"
  update-ca-certificates >/dev/null
fi
