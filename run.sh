#!/bin/bash
# Builds and starts PointWeb (MariaDB with db/ loaded afresh, fastcgi-mono-server4, nginx); "./run.sh stop" ends it.
cd "$(dirname "$0")"
R=$PWD/.run WEB=$PWD/src/pointWeb/PointWeb
[ -f $R/pids ] && kill $(cat $R/pids) 2>/dev/null && sleep 2
[ "$1" = stop ] && exit
set -e
wait_for() { for i in $(seq 120); do "$@" > /dev/null 2>&1 && return; sleep 1; done; false; }
dotnet build $WEB/PointWeb.csproj -nologo -v q
rm -rf $R && mkdir -p $R
mysql_install_db --no-defaults --datadir=$R/db --user=root > $R/db.log
mariadbd --no-defaults --datadir=$R/db --socket=$R/db.sock --port=3307 --bind-address=127.0.0.1 --skip-name-resolve --user=root >> $R/db.log 2>&1 &
echo $! > $R/pids
wait_for mariadb -S $R/db.sock -e ''
mariadb -S $R/db.sock < db/pointweb.sql
fastcgi-mono-server4 /applications=/:$WEB /socket=tcp:127.0.0.1:9001 > $R/mono.log 2>&1 &
echo $! >> $R/pids
echo "pid $R/nginx.pid; error_log $R/nginx.log; events {} http { access_log off; server { listen 127.0.0.1:8080; root $WEB;
  location / { fastcgi_pass 127.0.0.1:9001; include /etc/nginx/fastcgi.conf; fastcgi_param PATH_INFO \"\"; } } }" > $R/nginx.conf
nginx -c $R/nginx.conf
cat $R/nginx.pid >> $R/pids
wait_for curl -sf http://127.0.0.1:8080/MenuSetup/MainPage.aspx
echo "PointWeb: http://127.0.0.1:8080/SignIn.axd?id=STORE1 (or id=HQ1, id=GUEST)"
