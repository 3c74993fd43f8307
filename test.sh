#!/bin/bash
# Builds Enterprise.sln and runs every test assembly under Mono and Xvfb with xunit's net48 console runner.
cd "$(dirname "$0")"
export MONO_IOMAP=all
if ! dotnet build Enterprise.sln -nologo -v q; then
  echo "build failed"
  echo "0 passed, 1 failed"
  exit 1
fi
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
results=$(mktemp -d)
status=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  name=$(basename "$dll" .dll)
  echo "== $name"
  xvfb-run -a mono "$runner" "$dll" -nologo -noshadow -xml "$results/$name.xml" || status=1
done
read passed failed < <(/usr/bin/python3 - "$results" <<'PY'
import glob, sys, xml.etree.ElementTree as ET
p = f = 0
for path in glob.glob(sys.argv[1] + "/*.xml"):
    for a in ET.parse(path).getroot().iter("assembly"):
        p += int(a.get("passed", 0))
        f += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(p, f)
PY
)
rm -rf "$results"
[ "${failed:-1}" -eq 0 ] || status=1
echo "${passed:-0} passed, ${failed:-1} failed"
exit $status
