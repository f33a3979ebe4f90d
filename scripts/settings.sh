#!/usr/bin/env bash
# Lays out the run folder: copies the registry seed (settings/registry) to $VG_RUN/registry with @RUN@
# replaced by the run folder, so the programs find their settings through MONO_REGISTRY_PATH.
# Usage: source scripts/settings.sh
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
export VG_RUN="${VG_RUN:-$ROOT/.run}"
mkdir -p "$VG_RUN/logs" "$VG_RUN/install"
if [ ! -d "$VG_RUN/registry" ]; then
  cp -r "$ROOT/settings/registry" "$VG_RUN/registry"
  find "$VG_RUN/registry" -name values.xml -exec sed -i "s#@RUN@#$VG_RUN#g" {} +
fi
export MONO_REGISTRY_PATH="$VG_RUN/registry"
export VG_PBX_STATE="${VG_PBX_STATE:-$VG_RUN/pbx}"
