#!/bin/bash
# Starts the back end on 127.0.0.1:${PORT:-8080}: PostgreSQL (database made where it is not),
# fastcgi-mono-server4 on 127.0.0.1:${FCGI_PORT:-9000} and nginx in front of it.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RUN=/tmp/appetbj-run
scripts/db.sh appetbj
dotnet build AppEtbj.csproj -nologo -v q
mkdir -p $RUN
export MONO_IOMAP=all
export TZ=Asia/Shanghai
nohup fastcgi-mono-server4 /applications=/:"$PWD/web" /socket=tcp:127.0.0.1:$FCGI_PORT /printlog=false > $RUN/fastcgi.log 2>&1 &
echo $! > $RUN/fastcgi.pid
sed -e "s|@PORT@|$PORT|; s|@ROOT@|$PWD/web|; s|@FCGI@|$FCGI_PORT|; s|@RUN@|$RUN|g" web/nginx.conf > $RUN/nginx.conf
nginx -c $RUN/nginx.conf
echo "back end on http://127.0.0.1:$PORT/ (stop: kill \$(cat $RUN/fastcgi.pid) \$(cat $RUN/nginx.pid))"
