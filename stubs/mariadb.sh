#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when absent, starts it on 127.0.0.1 (no systemd), and creates the
# inventory database and its user with the schema from src/Database/InventorySchema.sql.
# Settings: MARIADB_PORT (33306), MARIADB_DIR (data folder), INVENTORY_DB (inventory).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${MARIADB_PORT:-33306}
dir=${MARIADB_DIR:-${TMPDIR:-/tmp}/catalog-ng-mariadb}
db=${INVENTORY_DB:-inventory}
socket="$dir/mariadb.sock"

if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
export PATH="$PATH:/usr/sbin"

client() { mariadb --protocol=socket --socket="$socket" -uroot "$@"; }

if ! mariadb-admin --protocol=socket --socket="$socket" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$dir/data/mysql" ]; then
        mkdir -p "$dir/data"
        mariadb-install-db --user=root --datadir="$dir/data" --auth-root-authentication-method=socket >/dev/null
    fi
    nohup mariadbd --user=root --datadir="$dir/data" --socket="$socket" --port="$port" --bind-address=127.0.0.1 \
        --pid-file="$dir/mariadb.pid" --log-error="$dir/mariadb.log" >/dev/null 2>&1 &
    for _ in $(seq 1 60); do
        mariadb-admin --protocol=socket --socket="$socket" -uroot ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

client <<SQL
CREATE DATABASE IF NOT EXISTS \`$db\`;
CREATE USER IF NOT EXISTS 'catalog'@'127.0.0.1' IDENTIFIED BY 'catalog';
CREATE USER IF NOT EXISTS 'catalog'@'localhost' IDENTIFIED BY 'catalog';
GRANT ALL PRIVILEGES ON *.* TO 'catalog'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'catalog'@'localhost';
SQL
client "$db" < "$here/../src/Database/InventorySchema.sql"
echo "MariaDB is running on 127.0.0.1:$port (database $db, user catalog, password catalog)."
