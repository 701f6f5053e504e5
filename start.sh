#!/usr/bin/env bash
# Starts the program: the workforce server stand-in with its sample seed, then the main window
# (under xvfb-run when there is no display). Reader and template state goes to run/ (or $RUN_DIR).
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
if ! command -v mono >/dev/null || { [ -z "${DISPLAY:-}" ] && ! command -v xvfb-run >/dev/null; }; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb
fi
dotnet build FingerScanner.slnx -nologo -v q
gcc -shared -fPIC -O2 -o stubs/WinPaths/libwinpaths.so stubs/WinPaths/winpaths.c -ldl
run=${RUN_DIR:-$root/run}
mkdir -p "$run"
export appdata=$run/appdata MACI_TERMINAL_DIR=$run/terminals VSERIES_STATE_DIR=$run/vseries
mono stubs/WorkforceServer/bin/Debug/net48/WorkforceServer.exe http://127.0.0.1:8733/ stubs/WorkforceServer/sample-seed.xml \
    </dev/null >"$run/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 2
cd 001_FingerScanner/bin/Debug/net48
export MONO_IOMAP=all LD_PRELOAD=$root/stubs/WinPaths/libwinpaths.so
if [ -n "${DISPLAY:-}" ]; then mono FingerScanner.exe; else xvfb-run -a mono FingerScanner.exe; fi
