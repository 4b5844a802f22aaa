#!/usr/bin/env bash
# Starts and stops the SQL Server stand-in (stubs/SqlServer) on a private PostgreSQL 15 cluster, with the
# sample database (db/schema.sql, db/ejemplo.sql) loaded fresh on every start.
#   scripts/servidor.sh start | stop | run CMD ARGS...
# Settings: SIAE_PUERTO (port on 127.0.0.1, default 14330); SIAE_FECHA (the server date, default
# 2025-11-20; set it empty for the machine's clock).
set -u
RAIZ=$(cd "$(dirname "$0")/.." && pwd)
PUERTO=${SIAE_PUERTO:-14330}
DIR=${TMPDIR:-/tmp}/siae-servidor-$PUERTO
PGBIN=/usr/lib/postgresql/15/bin
export SIAE_PUERTO=$PUERTO SIAE_FECHA=${SIAE_FECHA-2025-11-20}

# PostgreSQL refuses to run as root.
como_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

start() {
	stop
	mkdir -p "$DIR" || return 1
	[ "$(id -u)" != 0 ] || chown postgres "$DIR"
	como_pg "$PGBIN/initdb" -D "$DIR/datos" -U postgres -A trust -E UTF8 --locale=C.UTF-8 \
		--locale-provider=icu --icu-locale=es-MX >"$DIR/initdb.log" 2>&1 || { cat "$DIR/initdb.log" >&2; return 1; }
	como_pg "$PGBIN/pg_ctl" -D "$DIR/datos" -l "$DIR/postgres.log" -w \
		-o "-c listen_addresses='' -k $DIR -c fsync=off" start >/dev/null || { cat "$DIR/postgres.log" >&2; return 1; }
	local dll
	dll=$(ls -t "$RAIZ"/stubs/SqlServer/bin/*/net10.0/SqlServer.dll 2>/dev/null | head -1)
	if [ -z "$dll" ]; then
		dotnet build "$RAIZ/stubs/SqlServer/SqlServer.csproj" >"$DIR/build.log" 2>&1 || { cat "$DIR/build.log" >&2; return 1; }
		dll=$(ls -t "$RAIZ"/stubs/SqlServer/bin/*/net10.0/SqlServer.dll | head -1)
	fi
	SIAE_PG="Host=$DIR;Username=postgres;Database=postgres" nohup dotnet "$dll" \
		--cargar "$RAIZ/db/schema.sql" "$RAIZ/db/ejemplo.sql" >"$DIR/servidor.log" 2>&1 &
	echo $! >"$DIR/servidor.pid"
	for _ in $(seq 600); do
		(exec 3<>"/dev/tcp/127.0.0.1/$PUERTO") 2>/dev/null && return 0
		kill -0 $! 2>/dev/null || break
		sleep 0.1
	done
	cat "$DIR/servidor.log" >&2
	stop
	return 1
}

stop() {
	[ ! -f "$DIR/servidor.pid" ] || kill "$(cat "$DIR/servidor.pid")" 2>/dev/null
	[ ! -d "$DIR/datos" ] || como_pg "$PGBIN/pg_ctl" -D "$DIR/datos" -m fast -w stop >/dev/null 2>&1
	rm -rf "$DIR"
	return 0
}

run() {
	start || exit 1
	trap 'stop; exit 130' INT TERM
	(
		export LANG=es_MX.UTF-8 SIAE_CONEXION="Data Source=127.0.0.1,$PUERTO;Initial Catalog=SIAE;User ID=siae;Password=siae"
		"$@"
	)
	local rc=$?
	stop
	exit $rc
}

case "${1:-}" in
	start) start ;;
	stop) stop ;;
	run) shift; run "$@" ;;
	*) echo "usage: $0 start | stop | run CMD ARGS..." >&2; exit 2 ;;
esac
