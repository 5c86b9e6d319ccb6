#!/bin/bash
# Compila y pasa las pruebas contra MariaDB y los sustitutos, que para al terminar.
set -e
cd "$(dirname "$0")"
trap 'for f in .run/*.pid; do [ -f "$f" ] && kill $(cat "$f") 2>/dev/null; rm -f "$f"; done' EXIT
bash stubs/arrancar.sh
dotnet test tests
