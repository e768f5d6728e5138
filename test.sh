#!/usr/bin/env bash
# Installs what is missing (as root, Debian packages), builds everything and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
need=()
for pkg in mono-complete xvfb imagemagick fonts-wqy-zenhei libsqlite3-0 postgresql-15 \
    mono-fastcgi-server4 nginx-light curl; do
    dpkg -s "$pkg" >/dev/null 2>&1 || need+=("$pkg")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends "${need[@]}" >/dev/null
fi
dotnet build Enterprise.slnx -nologo -v q
# The GR module's tests need the module started: its database and the web application.
./start-renrato.sh
cleanup() { "$root/start-renrato.sh" stop; }
if [ -z "${DISPLAY:-}" ]; then
    # The calibration window's tests need an X display.
    # Xvfb picks a free display and writes its number once it accepts clients.
    display=$(mktemp)
    Xvfb -displayfd 5 -screen 0 1024x768x24 5>"$display" 2>/dev/null &
    xvfb=$!
    cleanup() { "$root/start-renrato.sh" stop; kill $xvfb 2>/dev/null || true; rm -f "$display"; }
    for _ in $(seq 100); do [ -s "$display" ] && break; sleep 0.2; done
    export DISPLAY=:$(cat "$display")
fi
trap cleanup EXIT
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)
cd tests/bin/Debug
mono "$runner/xunit.console.exe" Tests.dll -noshadow
