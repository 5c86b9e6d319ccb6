#!/bin/bash
# Arranca los sustitutos y el programa en http://127.0.0.1:5080.
set -e
cd "$(dirname "$0")"
bash stubs/arrancar.sh
cd lanbeTor
exec dotnet run --urls http://127.0.0.1:5080
