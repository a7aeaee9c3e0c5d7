#!/bin/sh
# Readies this machine and an install folder (default out/) for the Java service stand-in: makes
# its certificate for localhost with openssl (not committed), lets Mono's TLS trust it, and copies
# the stand-in beside the service.
set -e
here=$(cd "$(dirname "$0")" && pwd)
target=${1:-$here/../out}
if [ ! -f "$here/java-service/wss.key" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$here/java-service/wss.key" -out "$here/java-service/wss.crt" 2>/dev/null
fi
cert-sync --quiet --user "$here/java-service/wss.crt"
mkdir -p "$target"
cp "$here"/java-service/* "$target"/
