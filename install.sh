#!/usr/bin/env bash
# Installs what the build and the runs need from Debian (the .NET SDK is already on the machine).
set -euo pipefail
pkgs="mono-devel mono-csharp-shell mono-4.0-service xvfb xauth libsqlite3-0 rdiff xdg-utils"
missing=""
for p in $pkgs; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
