-- SQL Server stand-in: what T-SQL has and PostgreSQL lacks, as functions and operators.
-- Loaded once into the database before db/schema.sql.
create or replace function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';
create or replace function getdate() returns timestamp language sql stable as 'select localtimestamp(3)';
create or replace function len(text) returns int language sql immutable as 'select length(rtrim($1))';
create or replace function charindex(text, text) returns int language sql immutable as 'select strpos($2, $1)';
create or replace function newid() returns uuid language sql volatile as 'select md5(random()::text || clock_timestamp()::text)::uuid';
create or replace function datediff(text, timestamp, timestamp) returns int language sql immutable as $$
    select case $1
        when 'year' then extract(year from $3)::int - extract(year from $2)::int
        when 'yy' then extract(year from $3)::int - extract(year from $2)::int
        when 'month' then (extract(year from $3)::int - extract(year from $2)::int) * 12 + extract(month from $3)::int - extract(month from $2)::int
        when 'mm' then (extract(year from $3)::int - extract(year from $2)::int) * 12 + extract(month from $3)::int - extract(month from $2)::int
        when 'day' then $3::date - $2::date
        when 'dd' then $3::date - $2::date
        when 'hour' then floor(extract(epoch from date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)::int
        when 'minute' then floor(extract(epoch from date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)::int
        when 'second' then floor(extract(epoch from date_trunc('second', $3) - date_trunc('second', $2)))::int
    end $$;
create or replace function dateadd(text, numeric, timestamp) returns timestamp language sql immutable as $$
    select case $1
        when 'year' then $3 + make_interval(years => $2::int)
        when 'yy' then $3 + make_interval(years => $2::int)
        when 'month' then $3 + make_interval(months => $2::int)
        when 'mm' then $3 + make_interval(months => $2::int)
        when 'day' then $3 + make_interval(days => $2::int)
        when 'dd' then $3 + make_interval(days => $2::int)
        when 'hour' then $3 + make_interval(hours => $2::int)
        when 'minute' then $3 + make_interval(mins => $2::int)
        when 'second' then $3 + make_interval(secs => $2)
    end $$;
create or replace function tsql_concat(text, text) returns text language sql immutable as 'select $1 || $2';
do $$ begin
    if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
        create operator + (leftarg = text, rightarg = text, function = tsql_concat);
    end if;
end $$;
create or replace function isnull(integer, text) returns text language sql immutable as 'select coalesce($1::text, $2)';
create or replace function isnull(smallint, text) returns text language sql immutable as 'select coalesce($1::text, $2)';
create or replace function isnull(bigint, text) returns text language sql immutable as 'select coalesce($1::text, $2)';
create or replace function isnull(numeric, text) returns text language sql immutable as 'select coalesce($1::text, $2)';
create or replace function year(timestamp) returns int language sql immutable as 'select extract(year from $1)::int';
create or replace function month(timestamp) returns int language sql immutable as 'select extract(month from $1)::int';
create or replace function day(timestamp) returns int language sql immutable as 'select extract(day from $1)::int';
create or replace function round(double precision, integer) returns numeric language sql immutable as 'select round($1::numeric, $2)';
