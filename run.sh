#!/usr/bin/env bash
# Builds, tests and starts ePEP.
#   bash run.sh build    build every project
#   bash run.sh test     build, then run all tests under Mono
set -euo pipefail
cd "$(dirname "$0")"
packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')

build() {
    dotnet build ePEP.sln -nologo -v q
    # The reference database: schema and seed SQL, built into a SQLite file.
    mkdir -p 004_CALTETIAePEPData/bin
    rm -f 004_CALTETIAePEPData/bin/ePEP.db
    for f in schema seed cases; do
        [ ! -f "004_CALTETIAePEPData/sql/$f.sql" ] || sqlite3 -bail 004_CALTETIAePEPData/bin/ePEP.db < "004_CALTETIAePEPData/sql/$f.sql"
    done
}

case "${1:-build}" in
    build)
        build ;;
    test)
        build
        mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/ePEP.Tests/bin/ePEP.Tests.dll -noshadow ;;
    *)
        echo "usage: bash run.sh build|test" >&2; exit 2 ;;
esac
