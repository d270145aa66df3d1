#!/usr/bin/env bash
# Starts the project's own MariaDB (Debian's package, Oracle mode) on port 3307 and recreates the
# database "covenants" from db/schema.sql. Safe to run twice: a server it started before is stopped
# and its data folder made anew.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
D=${COVENANTS_DB_DIR:-/tmp/covenants-mariadb}
if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
export PATH="$PATH:/usr/sbin"
pid=$(cat "$D.pid" 2>/dev/null || true)
if [ -n "$pid" ]; then
  kill "$pid" 2>/dev/null || true
  for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
fi
rm -rf "$D" "$D.sock" "$D.pid"
mariadb-install-db --user=root --datadir="$D" --lower-case-table-names=1 \
  --auth-root-authentication-method=normal >"$D.install.log" 2>&1
nohup mariadbd --user=root --datadir="$D" --socket="$D.sock" --pid-file="$D.pid" --port=3307 \
  --bind-address=127.0.0.1 --lower-case-table-names=1 --sql-mode=ORACLE \
  --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >"$D.log" 2>&1 &
for _ in $(seq 1 100); do
  mariadb-admin --socket="$D.sock" -uroot ping >/dev/null 2>&1 && break
  sleep 0.2
done
mariadb --socket="$D.sock" -uroot -e "CREATE DATABASE covenants CHARACTER SET utf8mb4"
mariadb --socket="$D.sock" -uroot --default-character-set=utf8mb4 covenants <"$here/schema.sql"
echo "MariaDB on 127.0.0.1:3307, database covenants"
