#!/usr/bin/env bash
# Builds every part (and the advapi32 stand-in, through the web logon's build), then runs every test project
# under Mono and Xvfb. The web logon tests start and stop the site themselves with ./start.sh.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Security.sln -nologo
# The tests authorize the group Administrators and log on as this user: make it a member.
getent group Administrators >/dev/null || groupadd Administrators
id -nG "$(id -un)" | tr ' ' '\n' | grep -qx Administrators || usermod -a -G Administrators "$(id -un)"
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
status=0
for part in AAWebLogonUninstaller AuthAnvilConfigurationTool AuthAnvilWebLogon; do
  xvfb-run -a mono "$runner" "tests/$part.Tests/bin/Debug/net48/$part.Tests.dll" || status=1
done
exit $status
