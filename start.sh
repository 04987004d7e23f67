#!/usr/bin/env bash
# Builds if needed, prepares the configured database's stand-in from stubs/, and runs the
# service in the foreground under mono-service.
# Ctrl-C (or a kill of the pid in run/VLToolServices.lock) stops it through OnStop.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build VLToolServices.slnx --nologo -v q
OUT=$PWD/VLToolServices/src/VLToolServices/bin/Debug/net48
setting() { tr -d '\r\n' < "$OUT/VLToolServices.exe.config" | sed -n "s|.*<setting name=\"$1\"[^>]*> *<value>\([^<]*\)</value>.*|\1|p"; }
mkdir -p run/eventlog
STANDIN=
case "$(setting DBType | tr a-z A-Z)" in
  SQLSERVER)
    DB=$PWD/run/sqlserver.sqlite
    [ -f "$DB" ] || sqlite3 "$DB" < "$OUT/Base_de_donn_es/Schema.sql"
    PORT=$(setting ConnectionString | sed -n 's/.*Data Source=[^;,]*,\([0-9]*\).*/\1/p')
    mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe "${PORT:-1433}" "$DB" &
    STANDIN=$! ;;
  ORACLE)
    DB=$(setting ConnectionString | sed -n 's/.*Data Source=\([^;]*\).*/\1/p')
    [ -f "$DB" ] || sqlite3 "$DB" < "$OUT/Base_de_donn_es/Schema.sql" ;;
esac
export MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:$PWD/run/eventlog
mono-service --no-daemon -l:$PWD/run/VLToolServices.lock -d:$OUT $OUT/VLToolServices.exe &
trap 'kill $(cat run/VLToolServices.lock)' INT TERM
trap '[ -z "$STANDIN" ] || kill $STANDIN' EXIT
wait $! || wait $!
