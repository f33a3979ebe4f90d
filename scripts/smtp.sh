#!/usr/bin/env bash
# Starts/stops a real SMTP server (Debian's python3-aiosmtpd) on 127.0.0.1:2525; what it receives is
# saved in the Maildir $VG_RUN/maildir.
set -u
cd "$(dirname "$0")/.."
source scripts/settings.sh
case "${1:-start}" in
  start)
    mkdir -p "$VG_RUN/maildir/tmp" "$VG_RUN/maildir/new" "$VG_RUN/maildir/cur"
    nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$VG_SMTP_PORT -c aiosmtpd.handlers.Mailbox "$VG_RUN/maildir" \
      > "$VG_RUN/logs/smtp.log" 2>&1 &
    echo $! > "$VG_RUN/smtp.pid"
    for i in $(seq 1 20); do (exec 3<>/dev/tcp/127.0.0.1/$VG_SMTP_PORT) 2>/dev/null && break; sleep 0.5; done
    ;;
  stop)
    [ -f "$VG_RUN/smtp.pid" ] && kill $(cat "$VG_RUN/smtp.pid") 2>/dev/null; rm -f "$VG_RUN/smtp.pid"
    ;;
esac
exit 0
