#!/usr/bin/env bash
# bash run.sh test   builds everything and runs the tests, with PostgreSQL, the SQL Server and devices stand-ins
# bash run.sh start  builds and starts the program (under xvfb-run when there is no display) with the stand-ins
#                    and the demo data; the devices stand-in reads commands from this terminal
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=${SMARTVALIDATOR_RUN:-/tmp/smartvalidator}
PGPORT=54329
SQLPORT=14330
MODE=${1:-start}
mkdir -p "$RUN"

if [ "${2:-}" != inside ]; then
  dotnet build SmartValidatorServer.sln -c Release -v q -nologo
  dotnet build stubs/SqlServer/SqlServer.csproj -c Release -v q -nologo -o "$RUN/sqlserver"
  dotnet build stubs/Devices/Devices.csproj -c Release -v q -nologo -o "$RUN/devices"
  # The drivers bind to the first address of the machine's own name, which Mono gives as its first network
  # address; in a network namespace holding only loopback it is 127.0.0.1, where the stand-ins are.
  if [ "$(id -u)" = 0 ]; then
    exec unshare -n bash -c 'ip link set lo up && exec bash "$0" "$1" inside' "$0" "$MODE"
  fi
fi

# PostgreSQL, as its own user, in a cluster of its own
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
as_postgres() { if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$*"; else sh -c "$*"; fi; }
if [ ! -f "$RUN/pg/PG_VERSION" ]; then
  mkdir -p "$RUN/pg"; [ "$(id -u)" = 0 ] && chown postgres "$RUN" "$RUN/pg"
  as_postgres "$PGBIN/initdb -A trust -U postgres -D $RUN/pg" > "$RUN/initdb.log"
fi
as_postgres "$PGBIN/pg_ctl -D $RUN/pg -o '-p $PGPORT -k $RUN -c listen_addresses=127.0.0.1' -l $RUN/pg.log -w start" > /dev/null
PIDS=()
cleanup() {
  for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null || true; done
  as_postgres "$PGBIN/pg_ctl -D $RUN/pg -m fast -w stop" > /dev/null || true
}
trap cleanup EXIT
as_postgres "$PGBIN/psql -h 127.0.0.1 -p $PGPORT -U postgres -tc \"SELECT 1 FROM pg_database WHERE datname='smartticket'\"" | grep -q 1 \
  || as_postgres "$PGBIN/createdb -h 127.0.0.1 -p $PGPORT -U postgres smartticket"

# The SQL settings, where SetConnection reads them (Mono's registry)
export MONO_REGISTRY_PATH=$RUN/registry
mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/software/smartticket/sql" "$MONO_REGISTRY_PATH/LocalMachine/software/smartticket/validator"
cat > "$MONO_REGISTRY_PATH/LocalMachine/software/smartticket/sql/values.xml" <<XML
<values>
<value name="Server" type="string">127.0.0.1,$SQLPORT</value>
<value name="User" type="string">sa</value>
<value name="Database" type="string">SmartTicket</value>
</values>
XML
cat > "$MONO_REGISTRY_PATH/LocalMachine/software/smartticket/validator/values.xml" <<XML
<values>
<value name="BilhetesBlueTicket" type="int">1</value>
<value name="Utilizador" type="string">demo</value>
<value name="Password" type="string">demo</value>
<value name="PortaNuxIO" type="int">5000</value>
<value name="PortaT1000" type="int">5001</value>
</values>
XML

DATA=(--data stubs/SqlServer/demo.sql)
[ "$MODE" = test ] && DATA=()
dotnet "$RUN/sqlserver/SqlServer.dll" --port $SQLPORT --pg "Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=smartticket" \
  --schema src/SmartTicketLibrary/SmartTicket.sql "${DATA[@]}" > "$RUN/sqlserver.log" 2>&1 &
PIDS+=($!)
for i in $(seq 50); do grep -q listening "$RUN/sqlserver.log" && break; sleep 0.2; done

DEVICES=(dotnet "$RUN/devices/Devices.dll" --server 127.0.0.1 --nuxio 5000 --t1000 5001 --watch 61005)
XVFB=(); [ -z "${DISPLAY:-}" ] && XVFB=(xvfb-run -a)
if [ "$MODE" = test ]; then
  "${DEVICES[@]}" --control 5099 < /dev/null > "$RUN/devices.log" 2>&1 &
  PIDS+=($!)
  PACKAGES=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
  STATUS=0
  timeout 900 "${XVFB[@]}" mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Release/net48/SmartValidatorServer.Tests.dll -parallel none -noappdomain ${XUNIT_ARGS:-} | tee "$RUN/tests.log" || STATUS=$?
  sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$RUN/tests.log" | tail -n 1 \
    | { read -r TOTAL ERRORS FAILED; echo "$((TOTAL - ERRORS - FAILED)) passed, $((ERRORS + FAILED)) failed"; }
  exit $STATUS
else
  "${XVFB[@]}" mono src/SmartValidatorServer/bin/Release/net48/SmartValidatorServer.exe > "$RUN/program.log" 2>&1 &
  PIDS+=($!)
  echo "SmartValidatorServer started; devices stand-in commands (Ctrl-D ends):"
  "${DEVICES[@]}"
fi
