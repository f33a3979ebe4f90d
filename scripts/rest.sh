#!/usr/bin/env bash
# Starts/stops the SwyxWare REST API stand-in (stubs/swyxrest) in the background on 127.0.0.1:${SWYXREST_PORT:-19201}.
# Usage: scripts/rest.sh start|stop   (pid: $VG_RUN/swyxrest.pid, log: $VG_RUN/logs/swyxrest.log;
#        SWYXREST_TOKEN_SECONDS sets the access-token lifetime, default 3600)
set -e
source "$(dirname "${BASH_SOURCE[0]}")/settings.sh"
PORT="${SWYXREST_PORT:-${VG_REST_PORT:-19201}}"
EXE="$ROOT/stubs/swyxrest/bin/SwyxRest/SwyxRest.exe"
PID="$VG_RUN/swyxrest.pid"
LOG="$VG_RUN/logs/swyxrest.log"
running() { [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; }
case "$1" in
  start)
    if running; then echo "swyxrest already running (pid $(cat "$PID"))"; exit 0; fi
    [ -f "$EXE" ] || dotnet build "$ROOT/stubs/swyxrest/SwyxRest.csproj" -v q -nologo
    VG_PBX_STATE="$VG_PBX_STATE" nohup mono "$EXE" "$PORT" $SWYXREST_TOKEN_SECONDS >>"$LOG" 2>&1 &
    echo $! >"$PID"
    for i in $(seq 50); do
      curl -s -o /dev/null "http://127.0.0.1:$PORT/ippbx/api/v1.0/" && { echo "swyxrest started (pid $(cat "$PID"), port $PORT)"; exit 0; }
      running || break; sleep 0.2
    done
    echo "swyxrest did not start, see $LOG" >&2; exit 1 ;;
  stop)
    if running; then kill "$(cat "$PID")"; for i in $(seq 25); do running || break; sleep 0.2; done; echo "swyxrest stopped"; fi
    rm -f "$PID" ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
