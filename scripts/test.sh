#!/bin/bash
# Builds everything and runs all tests, with the stand-in exam server (stubs/ApiServer) on a free
# loopback port and the local RabbitMQ broker; ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
for p in stubs/ApiServer tests/DalviTec.Tests tests/Fenvalin.RabbitMQ.Tests Fenvalin.RabbitMQ/example/Example.csproj; do
    dotnet build "$p" -nologo -v q || exit 1
done
sh scripts/setup-rabbitmq.sh || exit 1
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --urls "http://127.0.0.1:$port" >/tmp/apiserver.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until curl -s -o /dev/null "http://127.0.0.1:$port/token"; do sleep 1; done
config=tests/DalviTec.Tests/bin/Debug/net48/DalviTec.Tests.dll.config
sed -i "s#key=\"svrPath\" value=\"[^\"]*\"#key=\"svrPath\" value=\"http://127.0.0.1:$port\"#" "$config"
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/DalviTec.Tests/bin/Debug/net48/DalviTec.Tests.dll tests/Fenvalin.RabbitMQ.Tests/bin/Debug/net48/Fenvalin.RabbitMQ.Tests.dll \
    -noshadow 2>&1 | tee /tmp/xunit.log
status=${PIPESTATUS[0]}
grep -E '^ +[^ ]+ +Total: ' /tmp/xunit.log | sed 's/,//g' | awk '{t += $3; f += $5 + $7} END {printf "%d passed, %d failed\n", t - f, f}'
exit "$status"
