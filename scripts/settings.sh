#!/usr/bin/env bash
# Lays out the run folder: copies the registry seed (settings/registry) to $VG_RUN/registry with @RUN@
# replaced by the run folder, so the programs find their settings through MONO_REGISTRY_PATH, and seeds the PBX state.
# Usage: source scripts/settings.sh
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
export VG_RUN="${VG_RUN:-$ROOT/.run}"
# every port moves by VG_PORT_OFFSET, so that two stacks (e.g. two checkouts) can run side by side
o=${VG_PORT_OFFSET:-0}
export VG_PG_PORT=$((54329 + o)) VG_TDS_PORT=$((14330 + o)) VG_REST_PORT=$((19201 + o)) VG_WEB_PORT=$((8080 + o)) \
  VG_FCGI_PORT=$((9090 + o)) VG_SMTP_PORT=$((2525 + o)) VG_LDAP_PORT=$((3389 + o))
mkdir -p "$VG_RUN/logs" "$VG_RUN/install/Soundfiles" "$VG_RUN/install/iisfiles/avatars"   # avatars: the wallboard copies the agents' PBX pictures there
# the installation folder (registry installationpath): the files the programs read from it (call-routing script, report logos)
cp -rn "$ROOT/settings/install/." "$VG_RUN/install/"
if [ ! -d "$VG_RUN/registry" ]; then
  cp -r "$ROOT/settings/registry" "$VG_RUN/registry"
  find "$VG_RUN/registry" -name values.xml -exec sed -i "s#@RUN@#$VG_RUN#g; s#@TDS_PORT@#$VG_TDS_PORT#g; s#@REST_PORT@#$VG_REST_PORT#g" {} +
fi
export MONO_REGISTRY_PATH="$VG_RUN/registry"
export VG_PBX_STATE="${VG_PBX_STATE:-$VG_RUN/pbx}"
# the PBX state (stubs/swyxpbx/STATE.md) starts as the seed, its mail server on this run's SMTP port
if [ ! -d "$VG_PBX_STATE" ]; then
  cp -r "$ROOT/stubs/swyxpbx/seed" "$VG_PBX_STATE" && sed -i "s/\"SmtpPort\": 2525/\"SmtpPort\": $VG_SMTP_PORT/" "$VG_PBX_STATE/pbx.json"
fi
