#!/usr/bin/env bash
# Runs the example under Xvfb with two X clients to pick from (xlogo at 300,200, 200x150 with a 5 px
# border; xcalc at 700,100) while xdotool plays the user, 3 s after the start.
# Usage: demo.sh TYPE "XDOTOOL STEPS" [--image] [--border]
set -e
cd "$(dirname "$0")"
if [ -z "$SCREEN_SELECT_DEMO" ]; then
  dotnet build -v q -nologo ScreenSelectExample.csproj >/dev/null
  SCREEN_SELECT_DEMO=1 exec xvfb-run -a "$PWD/$(basename "$0")" "$@"
fi
xlogo -bw 5 -geometry 200x150+300+200 2>/dev/null & xlogo_pid=$!
xcalc -geometry +700+100 2>/dev/null & xcalc_pid=$!
sleep 1
(sleep 3; xdotool $2) &
set +e
timeout 30 mono bin/Debug/net48/ScreenSelectExample.exe "$1" "${@:3}"; rc=$?
kill $xlogo_pid $xcalc_pid
exit $rc
