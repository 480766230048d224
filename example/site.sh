#!/usr/bin/env bash
# Starts or stops the example site under Apache httpd with mod_mono on 127.0.0.1.
#   example/site.sh start [PORT] [--no-build]   builds Common.dll, puts it into example/bin, starts Apache
#   example/site.sh stop [PORT]
# Apache serves the site as www-data, which may not be able to read the checkout: the site is
# served from a copy in /tmp/common-example-PORT/site, where uploads land in App_Data/uploads.
set -eu
cd "$(dirname "$0")"
export SITE_PORT=${2:-8090}
export SITE_RUN=/tmp/common-example-$SITE_PORT
export SITE_DIR=$SITE_RUN/site
case "${1:-}" in
  start)
    [ "${3:-}" = "--no-build" ] || dotnet build ../src/Common.csproj -nologo -v q
    mkdir -p bin "$SITE_DIR/App_Data/uploads"
    cp ../src/bin/Debug/net48/Common.dll bin/
    cp -r Default.aspx web.config bin "$SITE_DIR/"
    chown -R www-data "$SITE_RUN"
    apache2 -f "$PWD/apache.conf" -k start
    echo "example site: http://127.0.0.1:$SITE_PORT/Default.aspx" ;;
  stop)
    apache2 -f "$PWD/apache.conf" -k stop
    # Apache does not always end mod-mono-server4 with it (seen after the tests ran): end it here.
    pkill -f "mod-mono-server4.exe --filename $SITE_RUN/" || true ;;
  *)
    echo "usage: $0 start|stop [PORT] [--no-build]" >&2; exit 2 ;;
esac
