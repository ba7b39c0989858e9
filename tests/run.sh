#!/usr/bin/env bash
# Builds ClrPerf, runs it as a user would on a ClrPerfDB.db made from schema.sql and tests/data.sql,
# and compares the pipe's rows with the ones worked out by hand in tests/data.sql.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
export LANG=C.UTF-8
dotnet build "$root/ClrPerf.csproj" -v q -nologo -clp:ErrorsOnly >&2 || exit 1
dir=$(mktemp -d); trap 'rm -rf "$dir"' EXIT
cd "$dir"
sqlite3 ClrPerfDB.db < "$root/schema.sql" && sqlite3 ClrPerfDB.db < "$root/tests/data.sql" || exit 1
passed=0; failed=0
check() {
	got=$(dotnet run --project "$root/ClrPerf.csproj" --no-build 2>&1)
	if [ "$got" == "$2" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL %s:\n%s\n' "$1" "$got"; fi
}
head=$(printf 'Product\tPeriod\tQuantity')
check schedule "$head
$(printf 'A\t04/01/2004 00:00:00\t30\nA\t04/15/2004 00:00:00\t100\nB\t04/01/2004 00:00:00\t5\nB\t04/08/2004 00:00:00\t25')"
sqlite3 ClrPerfDB.db 'DELETE FROM t_SalesForecast'
check empty-forecast "$head"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
