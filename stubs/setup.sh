#!/bin/sh
# Readies this machine and an install folder (default out/) for the Java service stand-in: makes
# its certificate for localhost with openssl once per machine (not committed), lets Mono's TLS trust
# it, and copies the stand-in and the certificate beside the service.
set -e
here=$(cd "$(dirname "$0")" && pwd)
target=${1:-$here/../out}
certs=$HOME/.config/minevio-wss
if [ ! -f "$certs/wss.key" ]; then
  mkdir -p "$certs"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$certs/wss.key" -out "$certs/wss.crt" 2>/dev/null
fi
cert-sync --quiet --user "$certs/wss.crt"
mkdir -p "$target"
cp "$here"/java-service/* "$certs"/wss.* "$target"/
