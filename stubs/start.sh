#!/usr/bin/env bash
# Starts MariaDB with the sample inventory and the catalog API stand-in on 127.0.0.1, then runs the agent
# stand-in on stubs/tasks/<type>.json (Software, Hardware, Merge or MergeHardware) or on a task file given by path.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
task=${1:?usage: stubs/start.sh <Software|Hardware|Merge|MergeHardware|task file>}
[ -f "$task" ] || task="$here/tasks/$task.json"
url=${CATALOG_API_URL:-http://127.0.0.1:5080}

bash "$here/mariadb.sh" >/dev/null
mariadb -h127.0.0.1 -P"${MARIADB_PORT:-33306}" -ucatalog -pcatalog "${INVENTORY_DB:-inventory}" < "$here/sample-data.sql"

dotnet build -v q -nologo "$here/CatalogApi/CatalogApi.csproj" >/dev/null
dotnet build -v q -nologo "$here/Agent/Agent.csproj" >/dev/null

dotnet "$here/CatalogApi/bin/Debug/net10.0/CatalogApi.dll" "$url" &
api=$!
trap 'kill $api 2>/dev/null' EXIT
for _ in $(seq 1 30); do
    curl -s -X POST "$url/IgnoreReasons" >/dev/null 2>&1 && break
    sleep 1
done

dotnet "$here/Agent/bin/Debug/net10.0/Agent.dll" "$task"
