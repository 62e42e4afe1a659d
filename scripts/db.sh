#!/bin/bash
# Starts PostgreSQL and makes database $1 (default appetbj) with compat.sql and db/schema.sql where it is not there yet.
# With --fresh the database is made anew.
set -e
cd "$(dirname "$0")/.."
DB=${1:-appetbj}
service postgresql start >/dev/null
for i in $(seq 30); do su postgres -c "pg_isready -q" && break; sleep 1; done
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname='appetbj'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create role appetbj login password 'appetbj'\""
[ "$2" = "--fresh" ] && su postgres -c "psql -qc 'drop database if exists $DB'"
if ! su postgres -c "psql -qtAc \"select 1 from pg_database where datname='$DB'\"" | grep -q 1; then
  su postgres -c "psql -qc 'create database $DB owner appetbj'"
  PGPASSWORD=appetbj psql -q -h 127.0.0.1 -U appetbj -v ON_ERROR_STOP=1 -d "$DB" -f stubs/SqlServerStandIn/compat.sql -f db/schema.sql
fi
