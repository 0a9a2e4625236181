#!/usr/bin/env bash
# The project's test command: installs what a new machine lacks, builds, starts what the tests
# need and runs the xunit console runner under mono. Ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v openssl >/dev/null || need="$need openssl"
command -v curl >/dev/null || need="$need curl"
command -v prosody >/dev/null || need="$need prosody"
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null || exit 1
fi

dotnet build BelveNex.Network.slnx -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }

work=$(mktemp -d)
export STUBS_DATA="$work/stubs" BELVENEX_APPDATA="$work/appdata"
# Send IM: prosody on a loopback port, own config and data (tests/prosody.sh).
. tests/prosody.sh "$work/prosody" >/dev/null
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -xml "$work/result.xml" -parallel none
rc=$?
kill "$PROSODY_PID" 2>/dev/null
count() { grep -o '<assembly [^>]*' "$work/result.xml" 2>/dev/null | grep -o " $1=\"[0-9]*\"" | grep -o '[0-9]*' | awk '{s+=$1} END {print s+0}'; }
passed=$(count passed); failed=$(count failed)
[ -f "$work/result.xml" ] || failed=1
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
