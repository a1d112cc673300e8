#!/usr/bin/env bash
# Installs what is missing, builds, loads the database afresh and starts CalmeTix on http://127.0.0.1:8080/.
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
mkdir -p .run

if ! dpkg -s mono-devel mono-fastcgi-server4 nginx postgresql >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-devel mono-fastcgi-server4 nginx postgresql
fi
./stop.sh >/dev/null 2>&1 || true

dotnet build CalmeTix.sln -v q -nologo

# PostgreSQL, and the database loaded afresh
read -r pgver pgname _ _ _ pgdata _ < <(pg_lsclusters -h | head -n 1)
if pg_ctlcluster "$pgver" "$pgname" start >/dev/null 2>&1; then
    head -n 1 "$pgdata/postmaster.pid" >.run/postgres.pid
fi
runuser -u postgres -- psql -q -c "do \$\$ begin if not exists (select from pg_roles where rolname = 'calmetix') then create role calmetix login password 'calmetix'; end if; end \$\$"
runuser -u postgres -- dropdb --if-exists calmetix
runuser -u postgres -- createdb -O calmetix -E UTF8 -T template0 calmetix
PGPASSWORD=calmetix psql -q -h 127.0.0.1 -U calmetix -d calmetix -v ON_ERROR_STOP=1 -f CalmeTix/db/CalmeTix.sql >/dev/null

wait_port() {
    for _ in $(seq 1 120); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing listens on port $1" >&2
    return 1
}

# The SQL Server stand-in, then the site
nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1433 >.run/sqlserver.log 2>&1 &
echo $! >.run/sqlserver.pid
wait_port 1433

mkdir -p /var/lib/calmetix/files
nohup fastcgi-mono-server4 /applications=/:"$top/CalmeTix/src" /socket=tcp:127.0.0.1:9000 >.run/fastcgi.log 2>&1 &
echo $! >.run/fastcgi.pid
wait_port 9000
nginx -p "$top/" -c "$top/nginx.conf"
wait_port 8080
curl -s -o /dev/null --retry 10 --retry-all-errors http://127.0.0.1:8080/Login/Index11.aspx

echo "CalmeTix: http://127.0.0.1:8080/  (log in as admin, password admin)"
