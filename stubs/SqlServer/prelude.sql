-- Stand-in for SQL Server's built-in functions, operators and catalog views on PostgreSQL (part of the SQL Server
-- replacement in stubs/SqlServer): what the T-SQL that tsql.py rewrites still needs. Run into each database right
-- after it is created (psql, errors do not stop it); every statement can run again.

-- the spellings of names written in DDL (the front keeps them here too)
CREATE SCHEMA IF NOT EXISTS __tds;
CREATE TABLE IF NOT EXISTS __tds.names (lower text PRIMARY KEY, name text NOT NULL);

CREATE OR REPLACE FUNCTION __tds.spelled(n text) RETURNS text LANGUAGE sql STABLE AS
$$ SELECT coalesce((SELECT name FROM __tds.names WHERE lower = n), n) $$;

-- TINYINT: a smallint the front sends back as TINYINT when a result column is a table column of this domain
DO $$ BEGIN CREATE DOMAIN tinyint AS smallint; EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- ---------------------------------------------------------------------------------------------- BIT as 1 / 0
-- INSERT ... VALUES (1) / SET IsDeleted = 0 into a boolean column, and an int column taking a bit
UPDATE pg_cast SET castcontext = 'a'
 WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
UPDATE pg_cast SET castcontext = 'a'
 WHERE castsource = 'boolean'::regtype AND casttarget = 'integer'::regtype;

CREATE OR REPLACE FUNCTION __tds.bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS
$$ SELECT $1 = ($2 <> 0) $$;
CREATE OR REPLACE FUNCTION __tds.int_eq_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS
$$ SELECT ($1 <> 0) = $2 $$;
CREATE OR REPLACE FUNCTION __tds.bool_ne_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS
$$ SELECT $1 <> ($2 <> 0) $$;
CREATE OR REPLACE FUNCTION __tds.int_ne_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS
$$ SELECT ($1 <> 0) <> $2 $$;
DO $$ BEGIN
  CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = __tds.bool_eq_int,
                     COMMUTATOR = =, NEGATOR = <>);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = __tds.int_eq_bool,
                     COMMUTATOR = =, NEGATOR = <>);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = __tds.bool_ne_int,
                      COMMUTATOR = <>, NEGATOR = =);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = __tds.int_ne_bool,
                      COMMUTATOR = <>, NEGATOR = =);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;

-- ---------------------------------------------------------------------------------------------- string +
-- 'a' + b joins text (NULL when either is NULL); a string added to a number is read as a number, as T-SQL does
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
CREATE OR REPLACE FUNCTION __tds.text_plus_int(text, integer) RETURNS integer LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT CAST(trim($1) AS integer) + $2 $$;
CREATE OR REPLACE FUNCTION __tds.int_plus_text(integer, text) RETURNS integer LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT $1 + CAST(trim($2) AS integer) $$;
CREATE OR REPLACE FUNCTION __tds.text_plus_num(text, numeric) RETURNS numeric LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT CAST(trim($1) AS numeric) + $2 $$;
CREATE OR REPLACE FUNCTION __tds.num_plus_text(numeric, text) RETURNS numeric LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT $1 + CAST(trim($2) AS numeric) $$;
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = integer, FUNCTION = __tds.text_plus_int);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = integer, RIGHTARG = text, FUNCTION = __tds.int_plus_text);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = numeric, FUNCTION = __tds.text_plus_num);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = numeric, RIGHTARG = text, FUNCTION = __tds.num_plus_text);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;

-- ---------------------------------------------------------------------------------------------- datetime +/- days
CREATE OR REPLACE FUNCTION __tds.ts_plus_days(timestamp, double precision) RETURNS timestamp LANGUAGE sql
IMMUTABLE STRICT AS $$ SELECT $1 + $2 * interval '1 day' $$;
CREATE OR REPLACE FUNCTION __tds.ts_minus_days(timestamp, double precision) RETURNS timestamp LANGUAGE sql
IMMUTABLE STRICT AS $$ SELECT $1 - $2 * interval '1 day' $$;
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = double precision, FUNCTION = __tds.ts_plus_days);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = double precision, FUNCTION = __tds.ts_minus_days);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;

-- ---------------------------------------------------------------------------------------------- functions
CREATE OR REPLACE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS
$$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS
$$ SELECT coalesce($1, $2 <> 0) $$;
CREATE OR REPLACE FUNCTION isnull(integer, text) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT coalesce($1, CAST(coalesce(nullif(trim($2), ''), '0') AS integer)) $$;

CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT CAST(statement_timestamp() AS timestamp(3)) $$;
CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT CAST(statement_timestamp() AT TIME ZONE 'UTC' AS timestamp(3)) $$;
CREATE OR REPLACE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT CAST(statement_timestamp() AS timestamp) $$;
CREATE OR REPLACE FUNCTION newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$ SELECT gen_random_uuid() $$;

CREATE OR REPLACE FUNCTION len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT length(rtrim($1, ' ')) $$;
CREATE OR REPLACE FUNCTION len(numeric) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT length(CAST($1 AS text)) $$;
CREATE OR REPLACE FUNCTION datalength(text) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT octet_length($1) $$;
CREATE OR REPLACE FUNCTION datalength(bytea) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT octet_length($1) $$;

-- CHARINDEX(find, in [, start]): 1-based, 0 when absent, case-insensitive like the default collation
CREATE OR REPLACE FUNCTION charindex(text, text, integer DEFAULT 1) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $1 IS NULL OR $2 IS NULL THEN NULL
               WHEN coalesce($3, 1) <= 1 THEN strpos(lower($2), lower($1))
               WHEN strpos(lower(substr($2, $3)), lower($1)) = 0 THEN 0
               ELSE strpos(lower(substr($2, $3)), lower($1)) + $3 - 1 END $$;
CREATE OR REPLACE FUNCTION patindex(text, text) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT coalesce((SELECT length(m[1]) + 1 FROM regexp_match($2,
     '^(.*?)' || regexp_replace(regexp_replace(regexp_replace(trim(BOTH '%' FROM $1),
     '([.^$*+?{}()|\\])', '\\\1', 'g'), '_', '.', 'g'), '%', '.*', 'g'), 'i') AS m), 0) $$;

-- STUFF(s, start, length, insert)
CREATE OR REPLACE FUNCTION stuff(text, integer, integer, text) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $1 IS NULL OR $2 IS NULL OR $3 IS NULL OR $2 < 1 OR $2 > length($1) + 1 OR $3 < 0 THEN NULL
               ELSE overlay($1 placing coalesce($4, '') from $2 for $3) END $$;
CREATE OR REPLACE FUNCTION replicate(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT repeat($1, $2) $$;
CREATE OR REPLACE FUNCTION space(integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat(' ', $1) $$;
CREATE OR REPLACE FUNCTION quotename(text, text DEFAULT '[') RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 = '[' OR $2 = ']' THEN '[' || replace($1, ']', ']]') || ']'
               ELSE $2 || replace($1, $2, $2 || $2) || $2 END $$;

-- STR(number [, length [, decimals]])
CREATE OR REPLACE FUNCTION tsql_str(double precision, integer DEFAULT 10, integer DEFAULT 0) RETURNS text
LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN length(x) > $2 THEN repeat('*', $2) ELSE lpad(x, $2) END
     FROM (SELECT trim(to_char(round(CAST($1 AS numeric), $3),
                  'FM99999999999999999990' || CASE WHEN $3 > 0 THEN '.' || repeat('0', $3) ELSE '' END)) AS x) s $$;

CREATE OR REPLACE FUNCTION tsql_round(numeric, integer, integer) RETURNS numeric LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN coalesce($3, 0) = 0 THEN round($1, $2) ELSE trunc($1, $2) END $$;
CREATE OR REPLACE FUNCTION round(double precision, integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(round(CAST($1 AS numeric), $2) AS double precision) $$;

CREATE OR REPLACE FUNCTION checksum(anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT hashtext(CAST($1 AS text)) $$;
CREATE OR REPLACE FUNCTION checksum(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT hashtext($1) $$;
CREATE OR REPLACE FUNCTION binary_checksum(anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT hashtext(CAST($1 AS text)) $$;
CREATE OR REPLACE FUNCTION binary_checksum(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT hashtext($1) $$;

CREATE OR REPLACE FUNCTION isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $1 ~ '^\s*[-+]?\$?\s*((\d[\d,]*)?\.?\d*|\d[\d,]*\.?)([eE][-+]?\d+)?\s*$'
                    AND $1 ~ '\d' THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION isnumeric(numeric) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $1 IS NULL THEN 0 ELSE 1 END $$;

-- SERVERPROPERTY / DB_NAME / OBJECT_ID
CREATE OR REPLACE FUNCTION serverproperty(text) RETURNS text LANGUAGE sql STABLE AS
$$ SELECT CASE lower($1)
   WHEN 'engineedition' THEN '3'
   WHEN 'productversion' THEN '13.0.5026.0'
   WHEN 'productmajorversion' THEN '13'
   WHEN 'productminorversion' THEN '0'
   WHEN 'productlevel' THEN 'SP2'
   WHEN 'edition' THEN 'Enterprise Edition (64-bit)'
   WHEN 'editionid' THEN '1804890536'
   WHEN 'servername' THEN 'HRSUITE'
   WHEN 'machinename' THEN 'HRSUITE'
   WHEN 'instancename' THEN NULL
   WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS'
   WHEN 'isclustered' THEN '0'
   WHEN 'isfulltextinstalled' THEN '0'
   WHEN 'isintegratedsecurityonly' THEN '0'
   WHEN 'ishadrenabled' THEN '0'
   ELSE NULL END $$;

CREATE OR REPLACE FUNCTION __tds.plain_name(text) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT lower(replace(replace(replace(regexp_replace($1, '^.*\.', ''), '[', ''), ']', ''), '"', '')) $$;

CREATE OR REPLACE FUNCTION object_id(text, text DEFAULT NULL) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT CAST(c.oid AS integer) FROM pg_class c
    WHERE c.oid = to_regclass(quote_ident(__tds.plain_name($1)))
      AND ($2 IS NULL OR upper(trim($2)) = CASE c.relkind WHEN 'r' THEN 'U' WHEN 'p' THEN 'U' WHEN 'v' THEN 'V'
                                                          WHEN 'i' THEN 'IX' ELSE '?' END) $$;

CREATE OR REPLACE FUNCTION col_length(text, text) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT CASE WHEN a.atttypid IN ('text'::regtype, 'bytea'::regtype) THEN -1
               WHEN a.atttypmod > 4 THEN (a.atttypmod - 4) * 2 ELSE a.attlen END
     FROM pg_attribute a
    WHERE a.attrelid = to_regclass(quote_ident(__tds.plain_name($1)))
      AND a.attname = __tds.plain_name($2) AND NOT a.attisdropped $$;

-- ---------------------------------------------------------------------------------------------- dates
CREATE OR REPLACE FUNCTION __tds.part(text) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE lower($1)
   WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter'
   WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear'
   WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week'
   WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday' WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute'
   WHEN 'n' THEN 'minute' WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond'
   WHEN 'mcs' THEN 'microsecond' WHEN 'ns' THEN 'nanosecond'
   ELSE lower($1) END $$;

-- DATEADD(part, n, d): n is truncated to an integer as SQL Server does
CREATE OR REPLACE FUNCTION dateadd(text, double precision, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS
$$ SELECT $3 + CAST(trunc($2) AS bigint) * CASE __tds.part($1)
     WHEN 'year' THEN interval '1 year' WHEN 'quarter' THEN interval '3 months' WHEN 'month' THEN interval '1 month'
     WHEN 'dayofyear' THEN interval '1 day' WHEN 'day' THEN interval '1 day' WHEN 'weekday' THEN interval '1 day'
     WHEN 'week' THEN interval '7 days' WHEN 'hour' THEN interval '1 hour' WHEN 'minute' THEN interval '1 minute'
     WHEN 'second' THEN interval '1 second' WHEN 'millisecond' THEN interval '1 millisecond'
     WHEN 'microsecond' THEN interval '1 microsecond' ELSE NULL END $$;
CREATE OR REPLACE FUNCTION dateadd(text, double precision, timestamptz) RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT dateadd($1, $2, CAST($3 AS timestamp)) $$;
CREATE OR REPLACE FUNCTION dateadd(text, double precision, date) RETURNS timestamp LANGUAGE sql IMMUTABLE AS
$$ SELECT dateadd($1, $2, CAST($3 AS timestamp)) $$;
CREATE OR REPLACE FUNCTION dateadd(text, double precision, time) RETURNS time LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(dateadd($1, $2, CAST('1900-01-01' AS date) + $3) AS time) $$;

-- DATEDIFF(part, a, b): the number of part boundaries crossed from a to b
CREATE OR REPLACE FUNCTION datediff(text, timestamp, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(CASE __tds.part($1)
     WHEN 'year' THEN extract(year FROM $3) - extract(year FROM $2)
     WHEN 'quarter' THEN (extract(year FROM $3) * 4 + extract(quarter FROM $3))
                       - (extract(year FROM $2) * 4 + extract(quarter FROM $2))
     WHEN 'month' THEN (extract(year FROM $3) * 12 + extract(month FROM $3))
                     - (extract(year FROM $2) * 12 + extract(month FROM $2))
     WHEN 'day' THEN CAST($3 AS date) - CAST($2 AS date)
     WHEN 'dayofyear' THEN CAST($3 AS date) - CAST($2 AS date)
     WHEN 'weekday' THEN CAST($3 AS date) - CAST($2 AS date)
     WHEN 'week' THEN ((CAST($3 AS date) - CAST(extract(dow FROM $3) AS integer))
                     - (CAST($2 AS date) - CAST(extract(dow FROM $2) AS integer))) / 7
     WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', $3)) - extract(epoch FROM date_trunc('hour', $2))) / 3600
     WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', $3))
                       - extract(epoch FROM date_trunc('minute', $2))) / 60
     WHEN 'second' THEN extract(epoch FROM date_trunc('second', $3)) - extract(epoch FROM date_trunc('second', $2))
     WHEN 'millisecond' THEN round((extract(epoch FROM date_trunc('milliseconds', $3))
                                  - extract(epoch FROM date_trunc('milliseconds', $2))) * 1000)
     WHEN 'microsecond' THEN round((extract(epoch FROM $3) - extract(epoch FROM $2)) * 1000000)
     ELSE NULL END AS integer) $$;
CREATE OR REPLACE FUNCTION datediff(text, timestamptz, timestamptz) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT datediff($1, CAST($2 AS timestamp), CAST($3 AS timestamp)) $$;
CREATE OR REPLACE FUNCTION datediff(text, time, time) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT datediff($1, CAST('1900-01-01' AS date) + $2, CAST('1900-01-01' AS date) + $3) $$;

-- DATEPART(part, d), with DATEFIRST 7 (Sunday is weekday 1)
CREATE OR REPLACE FUNCTION datepart(text, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(CASE __tds.part($1)
     WHEN 'year' THEN extract(year FROM $2) WHEN 'quarter' THEN extract(quarter FROM $2)
     WHEN 'month' THEN extract(month FROM $2) WHEN 'dayofyear' THEN extract(doy FROM $2)
     WHEN 'day' THEN extract(day FROM $2) WHEN 'weekday' THEN extract(dow FROM $2) + 1
     WHEN 'week' THEN (extract(doy FROM $2) + extract(dow FROM date_trunc('year', $2)) - 1) / 7 + 1
     WHEN 'isoweek' THEN extract(week FROM $2)
     WHEN 'hour' THEN extract(hour FROM $2) WHEN 'minute' THEN extract(minute FROM $2)
     WHEN 'second' THEN floor(extract(second FROM $2))
     WHEN 'millisecond' THEN floor(extract(milliseconds FROM $2)) - floor(extract(second FROM $2)) * 1000
     WHEN 'microsecond' THEN floor(extract(microseconds FROM $2)) - floor(extract(second FROM $2)) * 1000000
     ELSE NULL END AS integer) $$;
CREATE OR REPLACE FUNCTION datepart(text, timestamptz) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT datepart($1, CAST($2 AS timestamp)) $$;
CREATE OR REPLACE FUNCTION datepart(text, time) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT datepart($1, CAST('1900-01-01' AS date) + $2) $$;

CREATE OR REPLACE FUNCTION datename(text, timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE __tds.part($1) WHEN 'month' THEN to_char($2, 'FMMonth') WHEN 'weekday' THEN to_char($2, 'FMDay')
               ELSE CAST(datepart($1, $2) AS text) END $$;
CREATE OR REPLACE FUNCTION datename(text, timestamptz) RETURNS text LANGUAGE sql STABLE AS
$$ SELECT datename($1, CAST($2 AS timestamp)) $$;

CREATE OR REPLACE FUNCTION year(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(extract(year FROM $1) AS integer) $$;
CREATE OR REPLACE FUNCTION year(timestamptz) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT CAST(extract(year FROM CAST($1 AS timestamp)) AS integer) $$;
CREATE OR REPLACE FUNCTION month(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(extract(month FROM $1) AS integer) $$;
CREATE OR REPLACE FUNCTION month(timestamptz) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT CAST(extract(month FROM CAST($1 AS timestamp)) AS integer) $$;
CREATE OR REPLACE FUNCTION day(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(extract(day FROM $1) AS integer) $$;
CREATE OR REPLACE FUNCTION day(timestamptz) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT CAST(extract(day FROM CAST($1 AS timestamp)) AS integer) $$;

CREATE OR REPLACE FUNCTION eomonth(timestamp, integer DEFAULT 0) RETURNS date LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST(date_trunc('month', $1) + (coalesce($2, 0) + 1) * interval '1 month' - interval '1 day' AS date) $$;
CREATE OR REPLACE FUNCTION eomonth(timestamptz, integer DEFAULT 0) RETURNS date LANGUAGE sql STABLE AS
$$ SELECT eomonth(CAST($1 AS timestamp), $2) $$;

CREATE OR REPLACE FUNCTION isdate(text) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN
  IF $1 IS NULL OR $1 !~ '\d' THEN RETURN 0; END IF;
  PERFORM CAST($1 AS timestamp);
  RETURN 1;
EXCEPTION WHEN OTHERS THEN RETURN 0;
END $$;

-- CONVERT(varchar, d, style)
CREATE OR REPLACE FUNCTION tsql_style(timestamp, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE coalesce($2, 0)
   WHEN 1 THEN to_char($1, 'MM/DD/YY') WHEN 101 THEN to_char($1, 'MM/DD/YYYY')
   WHEN 2 THEN to_char($1, 'YY.MM.DD') WHEN 102 THEN to_char($1, 'YYYY.MM.DD')
   WHEN 3 THEN to_char($1, 'DD/MM/YY') WHEN 103 THEN to_char($1, 'DD/MM/YYYY')
   WHEN 4 THEN to_char($1, 'DD.MM.YY') WHEN 104 THEN to_char($1, 'DD.MM.YYYY')
   WHEN 5 THEN to_char($1, 'DD-MM-YY') WHEN 105 THEN to_char($1, 'DD-MM-YYYY')
   WHEN 6 THEN to_char($1, 'DD Mon YY') WHEN 106 THEN to_char($1, 'DD Mon YYYY')
   WHEN 7 THEN to_char($1, 'Mon DD, YY') WHEN 107 THEN to_char($1, 'Mon DD, YYYY')
   WHEN 8 THEN to_char($1, 'HH24:MI:SS') WHEN 108 THEN to_char($1, 'HH24:MI:SS')
   WHEN 10 THEN to_char($1, 'MM-DD-YY') WHEN 110 THEN to_char($1, 'MM-DD-YYYY')
   WHEN 11 THEN to_char($1, 'YY/MM/DD') WHEN 111 THEN to_char($1, 'YYYY/MM/DD')
   WHEN 12 THEN to_char($1, 'YYMMDD') WHEN 112 THEN to_char($1, 'YYYYMMDD')
   WHEN 13 THEN to_char($1, 'DD Mon YYYY HH24:MI:SS:MS') WHEN 113 THEN to_char($1, 'DD Mon YYYY HH24:MI:SS:MS')
   WHEN 14 THEN to_char($1, 'HH24:MI:SS:MS') WHEN 114 THEN to_char($1, 'HH24:MI:SS:MS')
   WHEN 20 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS') WHEN 120 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS')
   WHEN 21 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 121 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS.MS')
   WHEN 23 THEN to_char($1, 'YYYY-MM-DD')
   WHEN 126 THEN to_char($1, 'YYYY-MM-DD"T"HH24:MI:SS') ||
                 CASE WHEN extract(milliseconds FROM $1) - floor(extract(second FROM $1)) * 1000 >= 1
                      THEN to_char($1, '.MS') ELSE '' END
   WHEN 127 THEN to_char($1, 'YYYY-MM-DD"T"HH24:MI:SS.MS')
   WHEN 130 THEN to_char($1, 'DD Mon YYYY HH12:MI:SS:MSAM')
   WHEN 131 THEN to_char($1, 'DD/MM/YYYY HH12:MI:SS:MSAM')
   WHEN 9 THEN to_char($1, 'Mon DD YYYY HH12:MI:SS:MSAM') WHEN 109 THEN to_char($1, 'Mon DD YYYY HH12:MI:SS:MSAM')
   ELSE to_char($1, 'Mon DD YYYY FMHH12:MIAM') END $$;
CREATE OR REPLACE FUNCTION tsql_style(timestamptz, integer) RETURNS text LANGUAGE sql STABLE AS
$$ SELECT tsql_style(CAST($1 AS timestamp), $2) $$;
CREATE OR REPLACE FUNCTION tsql_style(date, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 IN (8, 108, 14, 114) THEN tsql_style(CAST($1 AS timestamp), $2)
               WHEN $2 IN (20, 120, 21, 121, 126, 127) THEN to_char($1, 'YYYY-MM-DD')
               WHEN $2 IN (0, 100) THEN to_char($1, 'Mon DD YYYY')
               ELSE tsql_style(CAST($1 AS timestamp), $2) END $$;
CREATE OR REPLACE FUNCTION tsql_style(time, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 IN (8, 108, 20, 120) THEN to_char($1, 'HH24:MI:SS')
               WHEN $2 IN (14, 114, 21, 121, 126) THEN to_char($1, 'HH24:MI:SS.MS')
               ELSE to_char($1, 'FMHH12:MIAM') END $$;
CREATE OR REPLACE FUNCTION tsql_style(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT $1 $$;
CREATE OR REPLACE FUNCTION tsql_style(numeric, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 = 1 THEN to_char($1, 'FM999,999,999,999,990.00') ELSE CAST($1 AS text) END $$;
CREATE OR REPLACE FUNCTION tsql_style(double precision, integer) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CAST($1 AS text) $$;

-- CONVERT(datetime, s, style)
CREATE OR REPLACE FUNCTION tsql_parse_style(text, integer) RETURNS timestamp LANGUAGE plpgsql IMMUTABLE AS
$$ DECLARE s text := trim($1); f text; rest text;
BEGIN
  IF s IS NULL THEN RETURN NULL; END IF;
  f := CASE WHEN $2 IN (1, 101, 10, 110) THEN 'MM/DD/YYYY'
            WHEN $2 IN (3, 103, 4, 104, 5, 105, 13, 113, 131) THEN 'DD/MM/YYYY'
            WHEN $2 IN (11, 111, 2, 102) THEN 'YYYY/MM/DD'
            WHEN $2 IN (12, 112) THEN 'YYYYMMDD'
            ELSE NULL END;
  IF f IS NULL THEN RETURN CAST(s AS timestamp); END IF;
  IF $2 IN (1, 3, 4, 5, 10, 11, 2) THEN f := replace(f, 'YYYY', 'YY'); END IF;
  rest := substring(s FROM '^\S+\s+(.*)$');
  IF rest IS NOT NULL AND $2 NOT IN (13, 113) THEN
    RETURN to_date(split_part(s, ' ', 1), f) + CAST(rest AS time);
  END IF;
  RETURN CAST(to_date(s, f) AS timestamp);
END $$;
CREATE OR REPLACE FUNCTION tsql_try_parse_style(text, integer) RETURNS timestamp LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN tsql_parse_style($1, $2); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;

-- TRY_CAST / TRY_CONVERT
CREATE OR REPLACE FUNCTION tsql_try_int(text) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS integer); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_bigint(text) RETURNS bigint LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS bigint); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_numeric(text) RETURNS numeric LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS numeric); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_float(text) RETURNS double precision LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS double precision); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_date(text) RETURNS date LANGUAGE plpgsql STABLE AS
$$ BEGIN RETURN CAST(trim($1) AS date); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_timestamp(text) RETURNS timestamp LANGUAGE plpgsql STABLE AS
$$ BEGIN RETURN CAST(trim($1) AS timestamp); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_time(text) RETURNS time LANGUAGE plpgsql STABLE AS
$$ BEGIN RETURN CAST(trim($1) AS time); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_uuid(text) RETURNS uuid LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS uuid); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION tsql_try_bit(text) RETURNS boolean LANGUAGE plpgsql IMMUTABLE AS
$$ BEGIN RETURN CAST(trim($1) AS boolean); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;

-- FORMAT(value, format) with a format not known when the statement was translated
CREATE OR REPLACE FUNCTION tsql_format(numeric, text) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 ~* '^n\d*$' THEN to_char($1, 'FM999,999,999,999,990' ||
                    CASE WHEN coalesce(nullif(substr($2, 2), ''), '2') = '0' THEN ''
                         ELSE '.' || repeat('0', CAST(coalesce(nullif(substr($2, 2), ''), '2') AS integer)) END)
               ELSE CAST($1 AS text) END $$;
CREATE OR REPLACE FUNCTION tsql_format(timestamp, text) RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT to_char($1, replace(replace(replace(replace(replace(replace(replace($2,
          'yyyy', 'YYYY'), 'MM', 'XX'), 'mm', 'MI'), 'XX', 'MM'), 'dd', 'DD'), 'HH', 'HH24'), 'ss', 'SS')) $$;

-- ---------------------------------------------------------------------------------------------- identity
-- After rows with explicit ids (SET IDENTITY_INSERT ... ON), the identity goes on past them.
CREATE OR REPLACE FUNCTION tsql_reseed(t text) RETURNS void LANGUAGE plpgsql AS
$$ DECLARE r record; m bigint;
BEGIN
  FOR r IN SELECT a.attname, pg_get_serial_sequence(quote_ident(t), a.attname) AS seq
             FROM pg_attribute a
            WHERE a.attrelid = to_regclass(quote_ident(t)) AND a.attidentity <> '' AND NOT a.attisdropped LOOP
    EXECUTE format('SELECT max(%I) FROM %I', r.attname, t) INTO m;
    IF m IS NOT NULL THEN
      PERFORM setval(r.seq, greatest(m, (SELECT last_value FROM pg_sequences
                                          WHERE format('%I.%I', schemaname, sequencename) = r.seq
                                             OR sequencename = r.seq)), true);
    END IF;
  END LOOP;
END $$;

CREATE OR REPLACE FUNCTION __tds.identity_after_insert() RETURNS trigger LANGUAGE plpgsql AS
$$ DECLARE m bigint; seq text; last bigint; called boolean;
BEGIN
  EXECUTE format('SELECT max(%I) FROM __tds_new', TG_ARGV[0]) INTO m;
  IF m IS NULL THEN RETURN NULL; END IF;
  seq := pg_get_serial_sequence(format('%I.%I', TG_TABLE_SCHEMA, TG_TABLE_NAME), TG_ARGV[0]);
  EXECUTE format('SELECT last_value, is_called FROM %s', seq) INTO last, called;
  IF m > last OR (m = last AND NOT called) THEN
    PERFORM setval(seq, m, true);
  END IF;
  RETURN NULL;
END $$;

CREATE OR REPLACE FUNCTION tsql_identity_trigger(t text, col text) RETURNS void LANGUAGE plpgsql AS
$$ BEGIN
  IF to_regclass(quote_ident(t)) IS NULL THEN RETURN; END IF;
  EXECUTE format('DROP TRIGGER IF EXISTS %I ON %I', '__tds_identity_' || col, t);
  EXECUTE format('CREATE TRIGGER %I AFTER INSERT ON %I REFERENCING NEW TABLE AS __tds_new '
                 'FOR EACH STATEMENT EXECUTE FUNCTION __tds.identity_after_insert(%L)',
                 '__tds_identity_' || col, t, col);
END $$;

-- ---------------------------------------------------------------------------------------------- catalog views
-- sys.tables / sys.schemas / sys.columns / sys.objects and INFORMATION_SCHEMA.TABLES / COLUMNS, with the tables
-- of schema public shown in dbo and names spelled as their DDL wrote them
CREATE EXTENSION IF NOT EXISTS citext;   -- names compared as SQL Server does, whatever their case
CREATE SCHEMA IF NOT EXISTS sys;
DROP VIEW IF EXISTS sys.tables, sys.views, sys.columns, sys.schemas, sys.objects, sys.spt_values, sys.all_objects,
  tsql_information_schema.tables, tsql_information_schema.columns CASCADE;
-- master..spt_values, the numbers 0 to 2047 of type P that scripts count with
CREATE OR REPLACE VIEW sys.spt_values AS
  SELECT CAST(NULL AS varchar(35)) AS name, g AS number, CAST('P' AS char(3)) AS type, CAST(NULL AS integer) AS low,
         CAST(NULL AS integer) AS high, 0 AS status
    FROM generate_series(0, 2047) AS g;
-- sys.all_objects as a source of rows (2048 of them)
CREATE OR REPLACE VIEW sys.all_objects AS
  SELECT CAST('object' || g AS varchar(128)) AS name, g AS object_id, 4 AS schema_id, CAST('S' AS char(2)) AS type,
         CAST('SYSTEM_TABLE' AS varchar(60)) AS type_desc
    FROM generate_series(1, 2048) AS g;
CREATE OR REPLACE VIEW sys.schemas AS
  SELECT CAST(CASE WHEN n.nspname = 'public' THEN 'dbo' ELSE n.nspname END AS citext) AS name,
         CAST(CASE WHEN n.nspname = 'public' THEN 1 ELSE n.oid END AS integer) AS schema_id,
         1 AS principal_id
    FROM pg_namespace n
   WHERE n.nspname NOT LIKE 'pg\_%' AND n.nspname NOT IN ('information_schema', '__tds', 'sys',
                                                           'tsql_information_schema');
CREATE OR REPLACE VIEW sys.objects AS
  SELECT CAST(__tds.spelled(c.relname) AS citext) AS name, CAST(c.oid AS integer) AS object_id,
         CAST(CASE WHEN n.nspname = 'public' THEN 1 ELSE n.oid END AS integer) AS schema_id,
         CAST(CASE c.relkind WHEN 'v' THEN 'V' WHEN 'i' THEN 'IX' ELSE 'U' END AS char(2)) AS type,
         CAST(CASE c.relkind WHEN 'v' THEN 'VIEW' WHEN 'i' THEN 'INDEX' ELSE 'USER_TABLE' END AS varchar(60))
           AS type_desc,
         CAST(now() AS timestamp(3)) AS create_date, CAST(now() AS timestamp(3)) AS modify_date,
         false AS is_ms_shipped, 0 AS parent_object_id
    FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
   WHERE c.relkind IN ('r', 'p', 'v') AND n.nspname = 'public';
CREATE OR REPLACE VIEW sys.tables AS
  SELECT name, object_id, schema_id, type, type_desc, create_date, modify_date, is_ms_shipped, parent_object_id
    FROM sys.objects WHERE type = 'U';
CREATE OR REPLACE VIEW sys.views AS
  SELECT name, object_id, schema_id, type, type_desc, create_date, modify_date, is_ms_shipped, parent_object_id
    FROM sys.objects WHERE type = 'V';
CREATE OR REPLACE VIEW sys.columns AS
  SELECT CAST(a.attrelid AS integer) AS object_id, CAST(__tds.spelled(a.attname) AS citext) AS name,
         CAST(a.attnum AS integer) AS column_id, CAST(a.atttypid AS integer) AS system_type_id,
         CAST(a.atttypid AS integer) AS user_type_id,
         CAST(CASE WHEN a.atttypmod > 4 THEN a.atttypmod - 4 ELSE a.attlen END AS smallint) AS max_length,
         NOT a.attnotnull AS is_nullable, a.attidentity <> '' AS is_identity, false AS is_computed
    FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
   WHERE a.attnum > 0 AND NOT a.attisdropped AND n.nspname = 'public' AND c.relkind IN ('r', 'p', 'v');

CREATE SCHEMA IF NOT EXISTS tsql_information_schema;
CREATE OR REPLACE VIEW tsql_information_schema.tables AS
  SELECT CAST(current_database() AS citext) AS table_catalog, CAST('dbo' AS citext) AS table_schema,
         CAST(__tds.spelled(table_name) AS citext) AS table_name,
         CAST(CASE table_type WHEN 'VIEW' THEN 'VIEW' ELSE 'BASE TABLE' END AS varchar(10)) AS table_type
    FROM information_schema.tables WHERE table_schema = 'public';
CREATE OR REPLACE VIEW tsql_information_schema.columns AS
  SELECT CAST(current_database() AS citext) AS table_catalog, CAST('dbo' AS citext) AS table_schema,
         CAST(__tds.spelled(c.table_name) AS citext) AS table_name,
         CAST(__tds.spelled(c.column_name) AS citext) AS column_name,
         CAST(c.ordinal_position AS integer) AS ordinal_position,
         CAST(c.column_default AS text) AS column_default,
         CAST(c.is_nullable AS varchar(3)) AS is_nullable,
         CAST(CASE c.data_type WHEN 'character varying' THEN 'nvarchar' WHEN 'text' THEN 'nvarchar'
              WHEN 'character' THEN 'nchar' WHEN 'integer' THEN 'int' WHEN 'boolean' THEN 'bit'
              WHEN 'timestamp without time zone' THEN 'datetime' WHEN 'timestamp with time zone' THEN 'datetimeoffset'
              WHEN 'time without time zone' THEN 'time' WHEN 'numeric' THEN 'decimal'
              WHEN 'double precision' THEN 'float' WHEN 'bytea' THEN 'varbinary' WHEN 'uuid' THEN 'uniqueidentifier'
              ELSE c.data_type END AS varchar(128)) AS data_type,
         CAST(CASE WHEN c.data_type = 'text' THEN -1 ELSE c.character_maximum_length END AS integer)
           AS character_maximum_length,
         CAST(c.numeric_precision AS smallint) AS numeric_precision, CAST(c.numeric_scale AS integer) AS numeric_scale,
         CAST(c.datetime_precision AS smallint) AS datetime_precision
    FROM information_schema.columns c WHERE c.table_schema = 'public';

-- EXEC (N'...' + @v): tsql.py builds the PostgreSQL text, this runs it
CREATE OR REPLACE FUNCTION __tds.exec(text) RETURNS integer LANGUAGE plpgsql AS
$$ BEGIN
  IF $1 IS NOT NULL THEN EXECUTE $1; END IF;
  RETURN 0;
END $$;

-- SUM as SQL Server types it: int (and smallint) stay int, bigint stays bigint, the others as PostgreSQL's
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(integer) (SFUNC = int4pl, STYPE = integer);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
CREATE OR REPLACE FUNCTION __tds.int2_sum(integer, smallint) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN $2 IS NULL THEN $1 ELSE coalesce($1, 0) + $2 END $$;
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(smallint) (SFUNC = __tds.int2_sum, STYPE = integer);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(bigint) (SFUNC = int8pl, STYPE = bigint);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(numeric) (SFUNC = numeric_add, STYPE = numeric);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(double precision) (SFUNC = float8pl, STYPE = double precision);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
DO $$ BEGIN
  CREATE AGGREGATE tsql_sum(real) (SFUNC = float4pl, STYPE = real);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;

-- a string compared with a number, a date, a time or a uniqueidentifier is read as one, as SQL Server does
-- (WHERE CodeText = 5): the operators are made below, after __tds.to_ts
CREATE OR REPLACE FUNCTION __tds.text_int(text) RETURNS integer LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT CASE WHEN $1 ~ '^\s*[-+]?\d{1,9}\s*$' THEN CAST(trim($1) AS integer) END $$;

-- dates written as strings ('08:30' is 1900-01-01 08:30, as SQL Server reads it)
CREATE OR REPLACE FUNCTION __tds.to_ts(text) RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT CASE WHEN $1 ~ '^\s*\d{1,2}:\d{2}' THEN CAST('1900-01-01 ' || trim($1) AS timestamp)
               ELSE CAST(trim($1) AS timestamp) END $$;
CREATE OR REPLACE FUNCTION __tds.try_ts(text) RETURNS timestamp LANGUAGE plpgsql STABLE AS
$$ BEGIN RETURN __tds.to_ts($1); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
DO $$ DECLARE op text; fn text; t text; conv text; BEGIN
  FOR t, conv IN VALUES ('integer', '__tds.text_int(%s)'), ('timestamp', '__tds.try_ts(%s)'),
                        ('date', 'CAST(__tds.try_ts(%s) AS date)'), ('time', 'tsql_try_time(%s)'),
                        ('uuid', 'tsql_try_uuid(%s)') LOOP
    FOREACH op IN ARRAY ARRAY['=', '<>', '<', '>', '<=', '>='] LOOP
      fn := CASE op WHEN '=' THEN 'eq' WHEN '<>' THEN 'ne' WHEN '<' THEN 'lt' WHEN '>' THEN 'gt' WHEN '<=' THEN 'le'
                    ELSE 'ge' END;
      EXECUTE format('CREATE OR REPLACE FUNCTION __tds.text_%s_%s(text, %s) RETURNS boolean LANGUAGE sql '
                     'STABLE AS $f$ SELECT %s %s $2 $f$', fn, t, t, format(conv, '$1'), op);
      EXECUTE format('CREATE OR REPLACE FUNCTION __tds.%s_%s_text(%s, text) RETURNS boolean LANGUAGE sql '
                     'STABLE AS $f$ SELECT $1 %s %s $f$', t, fn, t, op, format(conv, '$2'));
      BEGIN
        EXECUTE format('CREATE OPERATOR %s (LEFTARG = text, RIGHTARG = %s, FUNCTION = __tds.text_%s_%s)',
                       op, t, fn, t);
      EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END;
      BEGIN
        EXECUTE format('CREATE OPERATOR %s (LEFTARG = %s, RIGHTARG = text, FUNCTION = __tds.%s_%s_text)',
                       op, t, t, fn);
      EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END;
    END LOOP;
  END LOOP;
END $$;

CREATE OR REPLACE FUNCTION datediff(text, text, text) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT datediff($1, __tds.to_ts($2), __tds.to_ts($3)) $$;
CREATE OR REPLACE FUNCTION dateadd(text, double precision, text) RETURNS timestamp LANGUAGE sql STABLE AS
$$ SELECT dateadd($1, $2, __tds.to_ts($3)) $$;
CREATE OR REPLACE FUNCTION datepart(text, text) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT datepart($1, __tds.to_ts($2)) $$;
CREATE OR REPLACE FUNCTION datename(text, text) RETURNS text LANGUAGE sql STABLE AS
$$ SELECT datename($1, __tds.to_ts($2)) $$;

-- a bit written as text is 1 or 0 (CAST(IsActive AS nvarchar), a bit put in a text column)
CREATE OR REPLACE FUNCTION __tds.bit_text(boolean) RETURNS text LANGUAGE sql IMMUTABLE STRICT AS
$$ SELECT CASE WHEN $1 THEN '1' ELSE '0' END $$;
UPDATE pg_cast SET castfunc = '__tds.bit_text(boolean)'::regprocedure
 WHERE castsource = 'boolean'::regtype AND casttarget IN ('text'::regtype, 'varchar'::regtype, 'bpchar'::regtype);

-- @@IDENTITY inside a batch run as one PL/pgSQL block (WHILE loops)
CREATE OR REPLACE FUNCTION __tds.identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS
$$ BEGIN RETURN lastval(); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;
