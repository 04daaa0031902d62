#!/usr/bin/env bash
# The README's test command: builds and runs all the tests against the stand-ins (stubs/env.sh) and a stand-in server
# of their own, under xvfb-run.
set -e
cd "$(dirname "$0")/.."
source stubs/env.sh
export TMPDIR=$(mktemp -d) # the tokens that the tests save stay apart from the user's own
node stubs/server/server.js > "$TMPDIR/server.log" &
trap "kill $!; rm -rf $TMPDIR" EXIT
until server_answers; do sleep 0.2; done
xvfb-run -a dotnet test tests "$@"
