#!/usr/bin/env bash
# Usage: bash server/run.sh <command...>
# Starts a private PostgreSQL cluster (server/data) and parse-server, runs the
# command with PARSE_SERVER_URL, PARSE_MASTER_KEY and MAIL_DIR set, then stops both.
set -euo pipefail
[ $# -gt 0 ] || { echo "usage: bash server/run.sh <command...>" >&2; exit 2; }
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
data="$here/data"
pgport="${PG_PORT:-5433}"
export PARSE_PORT="${PARSE_PORT:-1337}"
export PARSE_MASTER_KEY="${PARSE_MASTER_KEY:-bodyweight-master-key}"
export MAIL_DIR="${MAIL_DIR:-$here/mail}"
export DATABASE_URI="postgres://postgres@127.0.0.1:$pgport/bodyweight"
export PARSE_SERVER_URL="http://127.0.0.1:$PARSE_PORT/parse/"

if ! ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
[ -d "$here/node_modules" ] || (cd "$here" && npm ci --no-audit --no-fund)

bin="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)"
pg() { (cd / && runuser -u postgres -- "$@"); }

# the postgres user must be able to reach server/data
d="$here"
while [ "$d" != / ]; do pg test -x "$d" || chmod o+x "$d"; d="$(dirname "$d")"; done
mkdir -p "$data"
chown postgres: "$data"
chmod 700 "$data"
[ -f "$data/PG_VERSION" ] || pg "$bin/initdb" -D "$data" -U postgres --auth=trust --locale=C.UTF-8 >/dev/null

server=""
stop() {
  [ -z "$server" ] || { kill "$server" 2>/dev/null; wait "$server" 2>/dev/null || true; }
  pg "$bin/pg_ctl" -D "$data" -m fast stop >/dev/null 2>&1 || true
}
trap stop EXIT
trap 'exit 130' INT TERM

pg "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1 ||
  pg "$bin/pg_ctl" -D "$data" -l "$data/postgresql.log" -w \
    -o "-p $pgport -k $data -c listen_addresses=127.0.0.1" start >/dev/null
pg "$bin/psql" -h "$data" -p "$pgport" -U postgres -tAc \
  "SELECT 1 FROM pg_database WHERE datname = 'bodyweight'" | grep -q 1 ||
  pg "$bin/createdb" -h "$data" -p "$pgport" -U postgres bodyweight

node "$here/index.js" &
server=$!
for i in $(seq 120); do
  kill -0 "$server" 2>/dev/null || { echo "parse-server did not start" >&2; exit 1; }
  node -e 'fetch(process.argv[1]).then(r => r.json()).then(j => process.exit(j.status === "ok" ? 0 : 1), () => process.exit(1))' \
    "${PARSE_SERVER_URL}health" && break
  [ "$i" -lt 120 ] || { echo "parse-server not healthy" >&2; exit 1; }
  sleep 0.5
done

set +e
"$@"
exit $?
