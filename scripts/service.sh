#!/usr/bin/env bash
# Starts/stops the reporting service (VisualGroupsReporting, the Windows service Service1) under Mono's mono-service,
# with the run folder's settings (registry seed, PBX state) against the servers of `scripts/stack.sh start web`.
# Usage: scripts/service.sh start|stop   (lock file with the pid: $VG_RUN/service.lock; output: $VG_RUN/logs/service.log;
#        the service's trace: $VG_RUN/logs/reporting-*.log). stop sends SIGTERM: mono-service calls OnStop and exits.
set -u
cd "$(dirname "$0")/.."
source scripts/settings.sh
EXE="$ROOT/VisualGroupsReporting/bin/VisualGroupsReporting/VisualGroupsReporting.exe"
LOCK="$VG_RUN/service.lock"
running() { [ -f "$LOCK" ] && kill -0 "$(cat "$LOCK" 2>/dev/null)" 2>/dev/null; }
case "${1:-start}" in
  start)
    if running; then echo "reporting service already running (pid $(cat "$LOCK"))"; exit 0; fi
    [ -f "$EXE" ] || dotnet build VisualGroupsReporting/VisualGroupsReporting.csproj -nologo -v q || exit 1
    # the licence handshake (ecrvg.aspx function 100) goes to the running site unless the admin set another URL
    runuser -u postgres -- /usr/lib/postgresql/15/bin/psql -h 127.0.0.1 -p "$VG_PG_PORT" -U postgres -d visualgroups -qc \
      "insert into svg_ta_globalsettings (settingname, settingvalue) values ('reportlicenseurl', 'http://127.0.0.1:$VG_WEB_PORT/ecrvg.aspx') on conflict do nothing" \
      || { echo "database not running: scripts/stack.sh start web" >&2; exit 1; }
    rm -f "$LOCK"
    # the code joins paths with backslashes (trace files, report folders): MONO_IOMAP=all turns them into folders
    MONO_IOMAP=all nohup mono-service --no-daemon -l:"$LOCK" -d:"$VG_RUN" "$EXE" >>"$VG_RUN/logs/service.log" 2>&1 </dev/null &
    for i in $(seq 50); do running && break; sleep 0.2; done
    running || { echo "reporting service did not start, see $VG_RUN/logs/service.log" >&2; exit 1; }
    echo "reporting service started (pid $(cat "$LOCK"))"
    ;;
  stop)
    if running; then
      kill -TERM "$(cat "$LOCK")"
      for i in $(seq 50); do running || break; sleep 0.2; done
      echo "reporting service stopped"
    fi
    rm -f "$LOCK"
    ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
exit 0
