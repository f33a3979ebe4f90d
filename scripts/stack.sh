#!/usr/bin/env bash
# Starts (or stops) what the programs need, in the run folder $VG_RUN (default .run):
# registry seed, PBX state, PostgreSQL + SQL Server stand-in, REST stand-in, and with "web" the site.
# Usage: scripts/stack.sh start [web] | stop
set -u
cd "$(dirname "$0")/.."
source scripts/settings.sh
case "${1:-start}" in
  start)
    for s in db rest smtp ldap; do [ -x scripts/$s.sh ] && { scripts/$s.sh start || exit 1; }; done
    if [ "${2:-}" = web ] && [ -x scripts/web.sh ]; then scripts/web.sh start || exit 1; fi
    ;;
  stop)
    for s in service web ldap smtp rest db; do [ -x scripts/$s.sh ] && scripts/$s.sh stop; done
    ;;
esac
exit 0
