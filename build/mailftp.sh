#!/usr/bin/env bash
# Mail and FTP for the suite, on 127.0.0.1 only:
#   SMTP on port 2525 (Debian's python3-aiosmtpd): every mail it receives is written to a file
#        ${TMPDIR:-/tmp}/hrsuite-mail/<time>-<n>.eml, readable as it is (addresses, subject and text parts decoded to
#        UTF-8; attachments as they came); nothing is passed on.
#   FTP  on port 2121 (Debian's python3-pyftpdlib): one user, hrsuite / hrsuite, whose home is ${TMPDIR:-/tmp}/hrsuite-ftp/
#        (with the folder site/wwwroot/_TestFTP/ that 003's FTP screen uploads to).
#   bash build/mailftp.sh start | stop | status      (HRSUITE_FRESH=1 with start empties both folders first)
# Both servers run in one background process; its pid and log are in ${TMPDIR:-/tmp}/hrsuite-mailftp/.
set -uo pipefail
cmd="${1:-}"
tmp="${TMPDIR:-/tmp}"
run="$tmp/hrsuite-mailftp"
mail="$tmp/hrsuite-mail"
ftp="$tmp/hrsuite-ftp"
python=/usr/bin/python3

running() { [ -f "$run/pid" ] && kill -0 "$(cat "$run/pid")" 2>/dev/null; }

stop() {
  if running; then
    pid="$(cat "$run/pid")"
    kill "$pid" 2>/dev/null
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    kill -9 "$pid" 2>/dev/null
  fi
  rm -f "$run/pid"
}

case "$cmd" in
  stop) stop; echo "mailftp stopped"; exit 0 ;;
  status)
    if running; then echo "mailftp running: smtp 127.0.0.1:2525 (mail in $mail), ftp 127.0.0.1:2121 (home $ftp)"; exit 0; fi
    echo "mailftp not running"; exit 1 ;;
  start) ;;
  *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac

if [ "${HRSUITE_FRESH:-}" = 1 ]; then
  stop
  rm -rf "$mail" "$ftp"
fi
mkdir -p "$run" "$mail" "$ftp/site/wwwroot/_TestFTP"
if running; then echo "mailftp already running"; exit 0; fi

nohup "$python" - "$mail" "$ftp" >"$run/log" 2>&1 <<'EOF' &
import itertools, os, sys, threading, time
from email import message_from_bytes, policy
from aiosmtpd.controller import Controller
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

mail_dir, ftp_home = sys.argv[1], sys.argv[2]
count = itertools.count(1)
lock = threading.Lock()


def readable(raw):
    try:
        msg = message_from_bytes(raw, policy=policy.default)
        for name in ('From', 'To', 'Cc', 'Subject'):
            if name in msg:
                value = str(msg[name])
                del msg[name]
                msg[name] = value
        for part in msg.walk():
            if part.get_content_maintype() == 'text' and part.get_content_disposition() != 'attachment':
                part.set_content(part.get_content(), subtype=part.get_content_subtype(), charset='utf-8', cte='8bit')
        return msg.as_bytes(policy=policy.SMTP.clone(utf8=True))
    except Exception:
        return raw


class WriteToFolder:
    async def handle_DATA(self, server, session, envelope):
        with lock:
            name = time.strftime('%Y%m%d-%H%M%S') + '-%04d.eml' % next(count)
        path = os.path.join(mail_dir, name)
        with open(path + '.part', 'wb') as f:
            f.write(b'X-Envelope-From: ' + envelope.mail_from.encode() + b'\r\n')
            f.write(b'X-Envelope-To: ' + ', '.join(envelope.rcpt_tos).encode() + b'\r\n')
            f.write(readable(envelope.original_content))
        os.replace(path + '.part', path)
        print('mail', name, envelope.mail_from, '->', envelope.rcpt_tos, flush=True)
        return '250 Message accepted for delivery'


smtp = Controller(WriteToFolder(), hostname='127.0.0.1', port=2525)
smtp.start()

authorizer = DummyAuthorizer()
authorizer.add_user('hrsuite', 'hrsuite', ftp_home, perm='elradfmw')
handler = FTPHandler
handler.authorizer = authorizer
handler.passive_ports = range(30000, 30100)
server = FTPServer(('127.0.0.1', 2121), handler)
print('smtp 127.0.0.1:2525, ftp 127.0.0.1:2121', flush=True)
try:
    server.serve_forever()
finally:
    smtp.stop()
EOF
echo $! >"$run/pid"

for _ in $(seq 1 40); do
  if (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null; then
    echo "mailftp started: smtp 127.0.0.1:2525 (mail in $mail), ftp 127.0.0.1:2121 (user hrsuite, home $ftp)"
    exit 0
  fi
  running || break
  sleep 0.25
done
echo "mailftp did not start, see $run/log" >&2
cat "$run/log" >&2
stop
exit 1
