#!/bin/bash
# Compila y pasa las pruebas contra MariaDB y los sustitutos, que para al terminar.
set -eo pipefail
cd "$(dirname "$0")"
trap 'for f in .run/*.pid; do [ -f "$f" ] && kill $(cat "$f") 2>/dev/null; rm -f "$f"; done' EXIT
bash stubs/arrancar.sh
dotnet test tests | tee .run/pruebas.log
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' .run/pruebas.log | tail -1
