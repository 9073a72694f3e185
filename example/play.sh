#!/bin/bash
# The start: the ad-list server stand-in on 127.0.0.1:PORT (8765 unless set), then the example with
# it as its HTTP proxy. Commands are read from standard input.
cd "$(dirname "$0")/.."
port=${PORT:-8765}
python3 stubs/adserver/server.py "$port" 2>/dev/null &
trap 'kill $!' EXIT
http_proxy=http://127.0.0.1:$port dotnet run --project example
