#!/usr/bin/env bash
# Builds if needed and runs the service in the foreground under mono-service.
# Ctrl-C (or a kill of the pid in run/VLToolServices.lock) stops it through OnStop.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build VLToolServices.slnx --nologo -v q
OUT=$PWD/002_VLToolServices/src/VLToolServices/bin/Debug/net48
mkdir -p run/eventlog
export MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:$PWD/run/eventlog
mono-service --no-daemon -l:$PWD/run/VLToolServices.lock -d:$OUT $OUT/VLToolServices.exe &
trap 'kill $(cat run/VLToolServices.lock)' INT TERM
wait $! || wait $!
