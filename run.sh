#!/usr/bin/env bash
# Builds, tests and starts ePEP.
#   bash run.sh build    build every project
#   bash run.sh test     build, then run all tests under Mono
#   bash run.sh start [offline]
#                        build, then serve the web app on 127.0.0.1 (port: EPEP_PORT, 8080 when unset)
#                        with nginx and mono-fastcgi-server4 (on port + 2) until stopped (Ctrl-C); online,
#                        the SQL Server stand-in listens on port + 1 and EPEP_USER (jsmith) is signed in;
#                        the saved cases are in EPEP_ONLINE_DB (.run/ePEP.online.db)
#   bash run.sh serve [offline]
#                        the same without building (the web tests start the app this way)
set -euo pipefail
cd "$(dirname "$0")"
packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')

build() {
    dotnet build ePEP.sln -nologo -v q
    # The reference database: schema and seed SQL, built into a SQLite file.
    mkdir -p CALTETIA.ePEP.Data/bin
    rm -f CALTETIA.ePEP.Data/bin/ePEP.db
    (cd CALTETIA.ePEP.Data/sql && cat schema.sql seed.sql cases.sql) | sqlite3 -bail CALTETIA.ePEP.Data/bin/ePEP.db
    # The pages' client script from the npm registry (jquery 1.8.3 lists node-only dependencies
    # with build scripts, which the browser build does not need).
    (cd CALTETIA/src/CALTETIA && npm install --ignore-scripts --no-package-lock --no-audit --no-fund --loglevel=error)
}

# Serves the app root through an instance folder .run/<port>/app: links to every file of the app root
# and an App_Data of its own holding the settings that differ by mode (Web.config reads them), so
# instances on other ports and modes run side by side. mono-fastcgi-server4 runs behind nginx, both
# logging into .run/<port>/.
start() {
    local mode=${1:-online} port=${EPEP_PORT:-8080}
    local app=$PWD/CALTETIA/src/CALTETIA run=$PWD/.run/$port
    local site=$run/app
    trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT INT TERM
    rm -rf "$site"
    mkdir -p "$run/tmp" "$site/App_Data"
    for f in "$app"/*; do
        [ "$f" = "$app/App_Data" ] || ln -s "$f" "$site/"
    done
    if [ "$mode" = offline ]; then
        printf '<appSettings>\n  <add key="Online" value="false" />\n</appSettings>\n' > "$site/App_Data/Mode.config"
        printf '<connectionStrings>\n  <add name="ePEPConnectionString" connectionString="Data Source=%s" />\n</connectionStrings>\n' \
            "$PWD/CALTETIA.ePEP.Data/bin/ePEP.db" > "$site/App_Data/ConnectionStrings.config"
    else
        # Online: the SQL Server stand-in on the next port, on a copy of the database that a
        # rebuild keeps (it holds the saved cases), and a signed-in SharePoint user.
        local sqlport=$((port + 1)) user=${EPEP_USER:-jsmith} db=${EPEP_ONLINE_DB:-.run/ePEP.online.db}
        [ -f "$db" ] || cp CALTETIA.ePEP.Data/bin/ePEP.db "$db"
        mono stubs/SqlServer/bin/SqlServer.exe "$sqlport" "$db" > "$run/sqlserver.log" 2>&1 &
        printf '<appSettings>\n  <add key="Online" value="true" />\n  <add key="SharePointUser" value="%s" />\n</appSettings>\n' \
            "$user" > "$site/App_Data/Mode.config"
        local server="Data Source=127.0.0.1,$sqlport;Initial Catalog=ePEP;User ID=epep;Password=epep"
        printf '<connectionStrings>\n  <add name="ePEPConnectionString" connectionString="%s" />\n  <add name="ConnectionStringNew" connectionString="%s" />\n</connectionStrings>\n' \
            "$server" "$server" > "$site/App_Data/ConnectionStrings.config"
    fi
    sed -e "s|@PORT@|$port|; s|@FASTCGI@|$((port + 2))|; s|@APP@|$site|; s|@RUN@|$run|g" CALTETIA/nginx.conf > "$run/nginx.conf"
    # ASP.NET runs shadow copies of bin/: the SQLite interop is found through the library path.
    LD_LIBRARY_PATH="$app/bin" fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$((port + 2)) > "$run/mono.log" 2>&1 &
    nginx -c "$run/nginx.conf" -p "$run" &
    # Ready once mono answers (nginx alone answers 502); the first request also compiles step 1.
    until [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/ePEP/CaseInformation.aspx")" = 200 ]; do sleep 1; done
    echo "ePEP ($mode) at http://127.0.0.1:$port/"
    wait
}

case "${1:-build}" in
    build)
        build ;;
    test)
        build
        mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/ePEP.Tests/bin/ePEP.Tests.dll -noshadow ;;
    start)
        build
        start "${2:-online}" ;;
    serve)
        start "${2:-online}" ;;
    *)
        echo "usage: bash run.sh build|test|start [offline]|serve [offline]" >&2; exit 2 ;;
esac
