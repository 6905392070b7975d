#!/bin/bash
# builds the site and the SQLite stand-in, makes the database if missing, serves 127.0.0.1:PORT until stopped
set -e
cd "$(dirname "$0")"
PORT=${1:-8080}
FCGI=$((PORT + 1000))
SITE=$PWD/src/MvcApplication1
RUN=/tmp/mvcapplication1-$PORT
mkdir -p $RUN
dotnet build -nologo -v q $SITE
gcc -shared -fPIC stubs/SQLite.Interop.c -lsqlite3 -o $SITE/bin/SQLite.Interop.new
mv $SITE/bin/SQLite.Interop.new $SITE/bin/SQLite.Interop.dll     # a new file, so a running server keeps its copy
[ -f $SITE/App_Data/Database.db ] || sqlite3 $SITE/App_Data/Database.db < $SITE/App_Data/schema.sql
sed "s|PORT|$PORT|; s|FCGI|$FCGI|; s|SITE|$SITE|; s|RUN|$RUN|" host/nginx.conf > $RUN/nginx.conf
fastcgi-mono-server4 /applications=/:$SITE /socket=tcp:127.0.0.1:$FCGI &
trap "kill $!" EXIT
nginx -c $RUN/nginx.conf
