#!/usr/bin/env bash
# Starts the stand-in of the fund's services (server.py) in the background, unless it runs, after
# making the client certificates of the persons of the register (certs.sh).
set -e
cd "$(dirname "$0")"
bash certs.sh $(python3 -c 'import json; print(" ".join(p["lbo"] for p in json.load(open("register.json")).values()))')
listening() {
	(exec 3<>/dev/tcp/localhost/18080) 2>/dev/null && (exec 3<>/dev/tcp/localhost/18443) 2>/dev/null
}
if ! listening; then
	nohup python3 server.py >certs/server.log 2>&1 &
	echo $! >certs/server.pid
fi
for i in $(seq 50); do
	listening && exit 0
	sleep 0.2
done
echo "rfzo: the stand-in server did not start, see stubs/rfzo/certs/server.log" >&2
exit 1
