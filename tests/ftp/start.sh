#!/usr/bin/env bash
# Starts the FTP server on this machine that the native-ad test (tests/Game.Tests/ServiceJobTests.cs) downloads from:
# vsftpd (Debian package), anonymous read-only login, on 127.0.0.1:$GAME_FTP_PORT (2121), serving the folder
# $GAME_FTP_ROOT (/tmp/game-ftp), where the test puts its files. It runs in the background; a second call does nothing.
set -euo pipefail
PORT="${GAME_FTP_PORT:-2121}"
ROOT="${GAME_FTP_ROOT:-/tmp/game-ftp}"

if [ ! -x /usr/sbin/vsftpd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends vsftpd >/dev/null
fi
getent passwd ftp >/dev/null || useradd --system --home-dir "$ROOT" --shell /usr/sbin/nologin ftp

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }
if listening; then echo "FTP server already on 127.0.0.1:$PORT"; exit 0; fi

# vsftpd refuses an anonymous root that the ftp user may write to: root owns it.
mkdir -p "$ROOT" /var/run/vsftpd/empty
chmod 755 "$ROOT"
CONF="$(mktemp /tmp/game-ftp-XXXXXX.conf)"
cat > "$CONF" <<CONF
listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
listen_port=$PORT
background=YES
anonymous_enable=YES
anon_root=$ROOT
local_enable=NO
write_enable=NO
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=21100
pasv_max_port=21199
seccomp_sandbox=NO
secure_chroot_dir=/var/run/vsftpd/empty
ftp_username=ftp
xferlog_enable=NO
CONF
/usr/sbin/vsftpd "$CONF"

for _ in $(seq 50); do
  if listening; then echo "FTP server on 127.0.0.1:$PORT serving $ROOT"; exit 0; fi
  sleep 0.1
done
echo "FTP server did not start on 127.0.0.1:$PORT" >&2
exit 1
