#!/usr/bin/env bash
# Starts one part of the project on this machine, with the stand-ins in stubs/ (see README.md).
#   ./start.sh uninstaller      run the uninstaller (AAWebLogonUninstaller/)
#   ./start.sh wizard           run the configuration wizard (AuthAnvilConfiguration/) on the display, or under Xvfb
#   ./start.sh weblogon [stop]  serve the web logon site (AuthAnvilWebLogon/) and the token service stand-in
# Every part shares the state under run/ (or $AA_RUN): the registry, the IIS configuration and the
# IIS 6 metabase, each copied from its sample in stubs/ on first use. Build first: ./build-and-test.sh
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run=${AA_RUN:-$here/run}
mkdir -p "$run"
export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$run/registry}
export IIS_APPHOST_CONFIG=${IIS_APPHOST_CONFIG:-$run/iis/applicationHost.config}
export IIS_METABASE=${IIS_METABASE:-$run/MetaBase.xml}
web_port=${AA_WEB_PORT:-8080}
fastcgi_port=${AA_FASTCGI_PORT:-9000}
if [ ! -f "$IIS_APPHOST_CONFIG" ]; then
  mkdir -p "$(dirname "$IIS_APPHOST_CONFIG")"
  cp "$here/stubs/Microsoft.Web.Administration/applicationHost.config" "$IIS_APPHOST_CONFIG"
fi

# The README's example authorizes the group Administrators and logs on as this user: make it a member.
join_administrators() {
  getent group Administrators >/dev/null || groupadd Administrators
  id -nG "$(id -un)" | tr ' ' '\n' | grep -qx Administrators || usermod -a -G Administrators "$(id -un)" 2>/dev/null \
    || echo "start.sh: add $(id -un) to the Administrators group (as root) for the README's example"
}

weblogon_stop() {
  if [ -f "$run/nginx.pid" ]; then nginx -p "$run/" -c "$run/nginx.conf" -s quit 2>/dev/null || true; fi
  if [ -f "$run/fastcgi.pid" ]; then kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true; rm -f "$run/fastcgi.pid"; fi
}

weblogon_start() {
  site=$here/AuthAnvilWebLogon/src
  [ -f "$site/bin/AuthAnvilWebLogon.dll" ] || { echo "start.sh: build first (./build-and-test.sh)"; exit 1; }
  weblogon_stop
  # The impersonation account that an installer would set up, with a fresh password each start.
  account=aaweblogon-imp
  id -u "$account" >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin "$account"
  password=$(head -c 18 /dev/urandom | base64 | tr -d '/+=')
  echo "$account:$password" | chpasswd
  AA_IMP_USER=$account AA_IMP_PASSWORD=$password AA_WEBLOGON_BIN=$site/bin \
    csharp -r:System.Security "$here/stubs/WebLogonInstall/AgentValues.cs"
  mkdir -p "$run/nginx-temp"
  cat > "$run/nginx.conf" <<EOF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/nginx-temp;
  fastcgi_temp_path $run/nginx-temp;
  server {
    listen 127.0.0.1:$web_port;
    root $site;
    location /TokenValidator/ {
      alias $here/stubs/TokenService/;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$request_filename;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
EOF
  # The advapi32 stand-in lies in the site's bin/; ASP.NET loads the assembly from a shadow copy.
  LD_LIBRARY_PATH=$site/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH} fastcgi-mono-server4 "/applications=/:$site,/TokenValidator:$here/stubs/TokenService" \
    "/socket=tcp:127.0.0.1:$fastcgi_port" > "$run/fastcgi.log" 2>&1 &
  echo $! > "$run/fastcgi.pid"
  nginx -p "$run/" -c "$run/nginx.conf"
  for _ in $(seq 1 120); do
    if curl -sf -o /dev/null "http://127.0.0.1:$web_port/TokenValidator/TokenValidator.asmx"; then break; fi
    sleep 1
  done
  echo "Web logon: http://127.0.0.1:$web_port/AALogonLocalHostDefault.aspx?AALoc=<URL of a protected directory>&AASiteNum=<site ID>"
  echo "Token service stand-in: http://127.0.0.1:$web_port/TokenValidator/TokenValidator.asmx"
  echo "Stop with: ./start.sh weblogon stop"
}

case "${1:-}" in
  uninstaller)
    bin=$here/AAWebLogonUninstaller/bin/Debug/net48
    [ -f "$IIS_METABASE" ] || sed "s#@INSTALLDIR@#$bin#g" "$here/stubs/System.DirectoryServices/MetaBase.xml" > "$IIS_METABASE"
    # The uninstaller runs from its install folder, where AAWebLogon.dll's script map entries point;
    # its log aaWebLog.txt goes to the working directory.
    cd "$bin"
    exec mono AAWebLogonUninstaller.exe
    ;;
  wizard)
    join_administrators
    export PATH=$here/stubs/bin:$PATH
    exe=$here/AuthAnvilConfiguration/bin/Debug/net48/AuthAnvilConfigurationTool.exe
    if [ -n "${DISPLAY:-}" ]; then exec mono "$exe"; else exec xvfb-run -a mono "$exe"; fi
    ;;
  weblogon)
    if [ "${2:-}" = stop ]; then weblogon_stop; else weblogon_start; fi
    ;;
  *)
    sed -n '2,8p' "$0"
    exit 2
    ;;
esac
