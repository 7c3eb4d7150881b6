#!/usr/bin/env bash
# Installs what is missing, builds the solution into bin/ and runs the NUnit tests there under
# Xvfb, in private network and pid namespaces (../shared/HOST.md): one process for the first start,
# one for a program that is running, as the program binds its ports once. Ends with
# "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
need=""
for p in mono-devel mono-xbuild nunit-console libnunit-cil-dev xvfb xauth; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null || exit 1
fi
xbuild /nologo /verbosity:minimal SNShare.sln || exit 1
cd bin
# With no sound card Mono's SoundPlayer keeps a core busy; the download sound goes to ALSA's null device.
export ALSA_CONFIG_PATH=$PWD/null-alsa.conf
echo 'pcm.!default { type null }' > "$ALSA_CONFIG_PATH"
passed=0; failed=0
for part in FirstStart Running; do
  rm -f "TestResult-$part.xml"
  timeout 900 unshare -n -p -f --mount-proc bash -c "ip link set lo up; MONO_IOMAP=all xvfb-run -a nunit-console SNShare.Tests.dll -run=SNShare.Tests.$part -nologo -noshadow -result=TestResult-$part.xml; true"
  head=$(grep -o '<test-results [^>]*>' "TestResult-$part.xml" 2>/dev/null)
  if [ -z "$head" ]; then failed=$((failed + 1)); continue; fi
  count() { echo "$head" | grep -o " $1=\"[0-9]*\"" | grep -o '[0-9]*'; }
  bad=$(( $(count errors) + $(count failures) + $(count inconclusive) ))
  passed=$((passed + $(count total) - bad)); failed=$((failed + bad))
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ] && [ "$passed" -gt 0 ]
