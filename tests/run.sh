#!/usr/bin/env bash
# End-to-end test: builds Starter and the CAT_Checker stand-in, then runs Starter under Mono.
set -u
cd "$(dirname "$0")/.."
out_dir="$PWD/src/bin/Debug/net48"
dotnet build src -v q -nologo || { echo "build failed"; exit 1; }
dotnet build stubs/CAT_Checker -o "$out_dir/DLLs" -v q -nologo || { echo "stand-in build failed"; exit 1; }
passed=0; failed=0
check() { if [ "$2" = 0 ]; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAILED: $1"; echo "$out"; fi; }

out=$(mono "$out_dir/Starter.exe")
echo "$out" | grep -qxF "CAT_Checker stand-in started in $out_dir/DLLs"
check "starts the checker in DLLs/" $?

mv "$out_dir/DLLs/CAT_Checker.exe" "$out_dir/CAT_Checker.exe.away"
out=$(mono "$out_dir/Starter.exe"); rc=$?
mv "$out_dir/CAT_Checker.exe.away" "$out_dir/DLLs/CAT_Checker.exe"
[ "$rc" = 0 ] && echo "$out" | grep -q "Win32Exception"
check "prints the start error when the checker is missing, and exits 0" $?

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
