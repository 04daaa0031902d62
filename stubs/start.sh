#!/usr/bin/env bash
# The README's start command: builds the program, brings up the stand-ins (stubs/env.sh) and, unless one already
# answers, the stand-in server; then runs the program under Mono on the user's display, or under xvfb-run where there
# is none. A server started here stops once the program, and any restart of it, has ended.
set -e
[ -n "$DISPLAY" ] || exec xvfb-run -a bash "$0"
cd "$(dirname "$0")/.."
source stubs/env.sh
dotnet build src -nologo -v q
if ! server_answers; then
    node stubs/server/server.js &
    trap "kill $!" EXIT
    until server_answers; do sleep 0.2; done
fi
mono src/bin/Debug/net48/DeviceClient.exe
while pgrep -f DeviceClient.exe > /dev/null; do sleep 1; done
