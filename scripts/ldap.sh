#!/usr/bin/env bash
# Starts/stops a real LDAP directory (Debian's slapd) on 127.0.0.1:3389, suffix dc=visualgroups,dc=test,
# loaded from tests/ldap/directory.ldif (the caller-name lookup of ecrvg.aspx searches it).
set -u
cd "$(dirname "$0")/.."
ROOT=$(pwd)
source scripts/settings.sh
D="$VG_RUN/ldap"
case "${1:-start}" in
  start)
    rm -rf "$D"; mkdir -p "$D/db"
    cat > "$D/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
modulepath /usr/lib/ldap
moduleload back_mdb
pidfile $D/slapd.pid
database mdb
suffix "dc=visualgroups,dc=test"
rootdn "cn=admin,dc=visualgroups,dc=test"
rootpw vgldap
directory $D/db
access to * by anonymous auth by users read
CONF
    slapadd -f "$D/slapd.conf" -l tests/ldap/directory.ldif >/dev/null 2>&1 || exit 1
    slapd -f "$D/slapd.conf" -h "ldap://127.0.0.1:$VG_LDAP_PORT/" || exit 1
    for i in $(seq 1 20); do (exec 3<>/dev/tcp/127.0.0.1/$VG_LDAP_PORT) 2>/dev/null && break; sleep 0.5; done
    ;;
  stop)
    [ -f "$D/slapd.pid" ] && kill $(cat "$D/slapd.pid") 2>/dev/null
    ;;
esac
exit 0
