#!/usr/bin/env bash
# Builds CornJob and runs the built program in a pseudo-terminal against a local web server.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
proj=$root/src/Desktop_Apps/CornJob/CornJob
dotnet build "$proj/CornJob.csproj" --nologo -v q || exit 1
tmp=$(mktemp -d)
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 -m http.server "$port" --bind 127.0.0.1 --directory "$tmp" > /dev/null 2> "$tmp/server.log" &
server=$!
trap 'kill $server; rm -rf "$tmp"' EXIT
for _ in {1..50}; do (exec 3<> "/dev/tcp/127.0.0.1/$port") 2> /dev/null && break; sleep 0.1; done
passed=0 failed=0
check() { if [ "$1" = 0 ]; then passed=$((passed + 1)); echo "ok: $2"; else failed=$((failed + 1)); echo "FAILED: $2"; fi; }

# Runs CornJob for at most $1 seconds from $tmp/run with the config on stdin; its screen, without escapes, goes to $tmp/out.
# script turns its empty input into a key press: CornJob then ends (status 0) unless its ping threads keep it running (status 124).
run() {
  mkdir -p "$tmp/run" && cat > "$tmp/run/CornJob Config.txt"
  (cd "$tmp/run" && timeout "$1" script -qec "dotnet '$proj/bin/Debug/net10.0/CornJob.dll'" /dev/null < /dev/null 2> /dev/null) |
    sed 's/\x1b\[[?0-9;]*[a-zA-Z]//g; s/\x1b[=>]//g; s/\r$//' > "$tmp/out"
  return "${PIPESTATUS[0]}"
}

url=http://127.0.0.1:$port
printf 'hello' > "$tmp/short.txt"
long=$(printf '0123456789%.0s' {1..10})
printf '%s' "$long" > "$tmp/long.txt"
printf '200 %s/short.txt\n300 %s/long.txt\n' "$url" "$url" | run 8
[ $? = 124 ] && [ "$(head -4 "$tmp/out")" = "$(printf 'Service Runing :)\n\n\t %s/short.txt Every 200 Ms\n\t %s/long.txt Every 300 Ms' "$url" "$url")" ]
check $? "start lists both URLs with their intervals and keeps running"
out=$(cat "$tmp/out")
[[ $out == *"$(printf 'Recived  %s/short.txt Every 200 Ms\n\t %s/long.txt Every 300 Ms\n\n\thello' "$url" "$url")"$'\n'* ]]
check $? "short URL is marked Recived with its body whole"
[[ $out == *"$(printf '\t %s/short.txt Every 200 Ms\nRecived  %s/long.txt Every 300 Ms\n\n\t%s...' "$url" "$url" "${long:0:80}")"$'\n'* ]]
check $? "long URL is marked Recived with its body cut to 80 characters and ..."

printf '200 %s/missing.txt\n300 %s/short.txt\n' "$url" "$url" | run 4
[ $? = 124 ] && grep -qF "Recived  $url/short.txt" "$tmp/out" && [ "$(grep -c 'GET /missing.txt' "$tmp/server.log")" -ge 2 ]
check $? "a URL that fails (404) stops no job: both keep being pinged"

before=$(grep -c GET "$tmp/server.log")
: | run 4
[ $? = 0 ] && grep -qxF "Service Runing :)" "$tmp/out" && [ "$(grep -c GET "$tmp/server.log")" = "$before" ]
check $? "empty config starts no thread: no request, and it ends on the key"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
