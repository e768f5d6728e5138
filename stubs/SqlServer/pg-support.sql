-- The T-SQL built-ins and implicit conversions that the module's statements rely on, written
-- for PostgreSQL. Loaded by the SQL Server stand-in before the module's own script.
CREATE EXTENSION IF NOT EXISTS pgcrypto;
CREATE FUNCTION getdate() RETURNS timestamp LANGUAGE sql AS 'SELECT localtimestamp(3)';
CREATE FUNCTION newid() RETURNS uuid LANGUAGE sql AS 'SELECT gen_random_uuid()';
CREATE FUNCTION datediff(part text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE lower(part)
    WHEN 'day' THEN b::date - a::date
    WHEN 'month' THEN (extract(year FROM b)::int * 12 + extract(month FROM b)::int) - (extract(year FROM a)::int * 12 + extract(month FROM a)::int)
    WHEN 'year' THEN extract(year FROM b)::int - extract(year FROM a)::int
    ELSE floor(extract(epoch FROM b - a) / 86400)::int END $$;
-- convert(varchar, x[, style]): GUIDs in upper case, dates in SQL Server's styles (0 by default).
CREATE FUNCTION tsql_varchar(x text, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT x';
CREATE FUNCTION tsql_varchar(x uuid, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT upper(x::text)';
CREATE FUNCTION tsql_varchar(x double precision, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT x::text';
CREATE FUNCTION tsql_varchar(x numeric, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT x::text';
CREATE FUNCTION tsql_varchar(x bigint, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT x::text';
CREATE FUNCTION tsql_varchar(x boolean, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN x THEN ''1'' ELSE ''0'' END';
CREATE FUNCTION tsql_varchar(x timestamp, style int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE style
    WHEN 120 THEN to_char(x, 'YYYY-MM-DD HH24:MI:SS')
    WHEN 121 THEN to_char(x, 'YYYY-MM-DD HH24:MI:SS.MS')
    WHEN 23 THEN to_char(x, 'YYYY-MM-DD')
    WHEN 111 THEN to_char(x, 'YYYY/MM/DD')
    WHEN 112 THEN to_char(x, 'YYYYMMDD')
    ELSE to_char(x, 'Mon ') || lpad(extract(day FROM x)::text, 2) || to_char(x, ' YYYY ') || lpad(ltrim(to_char(x, 'HH12:MI'), '0'), 5) || to_char(x, 'AM') END $$;
-- left() of a datetime converts it to text first, as SQL Server does.
CREATE FUNCTION left(x timestamp, n int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT left(tsql_varchar(x), n)';
-- + joins strings.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
-- A GUID compares with its string form, braced or not, in any case.
CREATE FUNCTION tsql_uuid_eq(a text, b uuid) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a::uuid = b';
CREATE FUNCTION tsql_uuid_eq(a uuid, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a = b::uuid';
CREATE FUNCTION tsql_uuid_ne(a text, b uuid) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a::uuid <> b';
CREATE FUNCTION tsql_uuid_ne(a uuid, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a <> b::uuid';
CREATE OPERATOR = (LEFTARG = text, RIGHTARG = uuid, FUNCTION = tsql_uuid_eq);
CREATE OPERATOR = (LEFTARG = uuid, RIGHTARG = text, FUNCTION = tsql_uuid_eq);
CREATE OPERATOR <> (LEFTARG = text, RIGHTARG = uuid, FUNCTION = tsql_uuid_ne);
CREATE OPERATOR <> (LEFTARG = uuid, RIGHTARG = text, FUNCTION = tsql_uuid_ne);
-- A bit column (boolean here) compares with and takes the numbers 0 and 1.
CREATE FUNCTION tsql_bit_eq(a boolean, b int) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a = (b <> 0)';
CREATE FUNCTION tsql_bit_ne(a boolean, b int) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a <> (b <> 0)';
CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = int, FUNCTION = tsql_bit_eq);
CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = int, FUNCTION = tsql_bit_ne);
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'int4'::regtype AND casttarget = 'bool'::regtype;
