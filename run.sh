#!/usr/bin/env bash
# Usage: bash run.sh test|example
# Builds the library, starts a private MariaDB, the SQL Server stand-in and an SMTP server (aiosmtpd,
# into a Maildir), runs the tests or the example under Mono, then stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
mode=${1:-test}
run=$(mktemp -d /tmp/shop-test.XXXXXX)
pids=()
cleanup() { kill "${pids[@]}" 2>/dev/null || true; wait 2>/dev/null || true; rm -rf "$run"; }
trap cleanup EXIT
sql=(--no-defaults -h127.0.0.1 -P33061 -uroot)

mariadb-install-db --no-defaults --datadir="$run/data" --user=root --auth-root-authentication-method=normal >"$run/install.log"
mariadbd --no-defaults --datadir="$run/data" --socket="$run/mysqld.sock" --pid-file="$run/mysqld.pid" \
  --bind-address=127.0.0.1 --port=33061 --lower-case-table-names=1 --user=root >"$run/mariadb.log" 2>&1 &
pids+=($!)
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
if [ "$mode" = example ]; then dotnet build example/Example.csproj -nologo -v q; else dotnet build tests/Tests.csproj -nologo -v q; fi
for _ in $(seq 60); do mariadb "${sql[@]}" -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
bash db/load.sh shop "${sql[@]}"
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "Server=127.0.0.1;Port=33061;User ID=root;Database=shop" &
pids+=($!)
for _ in $(seq 30); do (echo >/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 1; done

mkdir -p "$run/mail/tmp" "$run/mail/new" "$run/mail/cur"
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$run/mail" &
pids+=($!)
for _ in $(seq 30); do (echo >/dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 1; done
export SHOP_MAILBOX="$run/mail/new"

if [ "$mode" = example ]; then
  mono example/bin/Debug/net48/Example.exe
else
  mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/BusinessLogicLayer.Tests.dll -parallel none
fi
