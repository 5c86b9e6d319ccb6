#!/bin/bash
# Carga la base de datos (database/load.sh) y arranca en segundo plano, en 127.0.0.1, los
# sustitutos: SQL Server (14330) y correo/WhatsApp/OneSignal (2525, 5081; registro en .run/registro).
set -e
cd "$(dirname "$0")/.."
bash database/load.sh
mkdir -p .run/registro
dotnet build stubs/SqlServer -nologo -v q
dotnet build stubs/Servicios -nologo -v q
abierto() { (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null; }
if ! abierto 14330; then
    nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 > .run/sqlserver.log 2>&1 &
    echo $! > .run/sqlserver.pid
fi
if ! abierto 2525; then
    nohup dotnet stubs/Servicios/bin/Debug/net10.0/Servicios.dll 2525 5081 "$PWD/.run/registro" > .run/servicios.log 2>&1 &
    echo $! > .run/servicios.pid
fi
for puerto in 14330 2525 5081; do
    for i in $(seq 60); do abierto $puerto && break; sleep 0.5; done
    abierto $puerto || { echo "el puerto $puerto no responde"; exit 1; }
done
