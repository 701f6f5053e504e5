#!/usr/bin/env bash
# Builds everything and runs all tests under Mono. Installs Debian's mono-complete when missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete
fi
dotnet build FingerScanner.slnx -nologo -v q
gcc -shared -fPIC -O2 -o stubs/WinPaths/libwinpaths.so stubs/WinPaths/winpaths.c -ldl
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
export MONO_IOMAP=all LD_PRELOAD=$PWD/stubs/WinPaths/libwinpaths.so
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/FingerScanner.Tests/bin/Debug/net48/FingerScanner.Tests.dll -parallel none -noshadow | tee /tmp/xunit-$$.log || status=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/echo "$((\1-\3)) passed, \3 failed"/p' /tmp/xunit-$$.log | tail -1 | sh
rm -f /tmp/xunit-$$.log
exit $status
