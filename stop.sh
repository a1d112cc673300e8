#!/usr/bin/env bash
# Ends what start.sh started, by process id.
cd "$(dirname "$0")"
for name in nginx fastcgi sqlserver postgres; do
    if [ -f .run/$name.pid ]; then
        kill "$(cat .run/$name.pid)" 2>/dev/null
        rm -f .run/$name.pid
    fi
done
