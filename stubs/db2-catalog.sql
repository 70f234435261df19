-- Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql:
-- the DB2 catalog objects that the provider queries (SYSIBM.SYSDUMMY1, SYSCAT.*, SYSIBM.*), as
-- views and functions over PostgreSQL's own catalog. Schema, view and column names are lower
-- case so that unquoted DB2 SQL finds them; object names are reported as PostgreSQL stores them.
-- Run with psql against the test database; it can be run again (CREATE OR REPLACE).

CREATE SCHEMA IF NOT EXISTS sysibm;
CREATE SCHEMA IF NOT EXISTS syscat;

-- DB2's default schema is the user's: the user gets a schema of its own name, which PostgreSQL's
-- default search path ("$user", public) puts first, so unqualified objects are made there.
CREATE SCHEMA IF NOT EXISTS AUTHORIZATION CURRENT_USER;

-- DB2 type name of a PostgreSQL type.
CREATE OR REPLACE FUNCTION sysibm.db2_typename(t oid) RETURNS varchar
LANGUAGE sql STABLE AS $$
  SELECT CASE ty.typname
    WHEN 'int2' THEN 'SMALLINT' WHEN 'int4' THEN 'INTEGER' WHEN 'int8' THEN 'BIGINT'
    WHEN 'float4' THEN 'REAL' WHEN 'float8' THEN 'DOUBLE' WHEN 'numeric' THEN 'DECIMAL'
    WHEN 'bpchar' THEN 'CHARACTER' WHEN 'varchar' THEN 'VARCHAR' WHEN 'text' THEN 'VARCHAR'
    WHEN 'name' THEN 'VARCHAR' WHEN 'bytea' THEN 'BLOB' WHEN 'date' THEN 'DATE'
    WHEN 'time' THEN 'TIME' WHEN 'timestamp' THEN 'TIMESTAMP'
    WHEN 'timestamptz' THEN 'TIMESTAMP WITH TIME ZONE' WHEN 'xml' THEN 'XML'
    WHEN 'json' THEN 'CLOB' WHEN 'jsonb' THEN 'CLOB' WHEN 'bool' THEN 'BOOLEAN'
    WHEN 'blob' THEN 'BLOB' WHEN 'clob' THEN 'CLOB' WHEN 'dbclob' THEN 'DBCLOB'
    ELSE upper(format_type(ty.oid, NULL)) END::varchar
  FROM pg_catalog.pg_type ty WHERE ty.oid = t
$$;

-- DB2 LENGTH of a column or argument of type t with modifier m (0 when unbounded).
CREATE OR REPLACE FUNCTION sysibm.db2_length(t oid, m integer) RETURNS integer
LANGUAGE sql STABLE AS $$
  SELECT CASE
    WHEN ty.typname IN ('varchar', 'bpchar') THEN CASE WHEN m > 4 THEN m - 4 ELSE 0 END
    WHEN ty.typname = 'numeric' THEN CASE WHEN m > 4 THEN ((m - 4) >> 16) & 65535 ELSE 0 END
    WHEN ty.typlen > 0 THEN ty.typlen::integer
    ELSE 0 END
  FROM pg_catalog.pg_type ty WHERE ty.oid = t
$$;

CREATE OR REPLACE FUNCTION sysibm.db2_scale(t oid, m integer) RETURNS smallint
LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN t = 'numeric'::regtype AND m > 4 THEN ((m - 4) & 65535)::smallint
              WHEN t IN ('timestamp'::regtype, 'timestamptz'::regtype, 'time'::regtype) THEN 6::smallint
              ELSE 0::smallint END
$$;

CREATE OR REPLACE VIEW sysibm.sysdummy1 AS
  SELECT 'Y'::char(1) AS ibmreqd;

CREATE OR REPLACE VIEW syscat.schemata AS
  SELECT n.nspname::varchar AS schemaname,
         pg_catalog.pg_get_userbyid(n.nspowner)::varchar AS owner,
         'U'::char(1) AS ownertype,
         pg_catalog.pg_get_userbyid(n.nspowner)::varchar AS definer,
         (CASE WHEN n.nspname IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat') OR n.nspname LIKE 'pg\_%'
               THEN 'S' ELSE 'U' END)::char(1) AS definertype,
         pg_catalog.obj_description(n.oid, 'pg_namespace')::varchar AS remarks
    FROM pg_catalog.pg_namespace n;

-- DB2 stores unquoted names in upper case, PostgreSQL in lower case: the table catalog reports the
-- names as PostgreSQL stores them, as citext (in pg_catalog, so its comparison is found whatever
-- the search path), so that a table is found by its DB2 name whatever its case.
CREATE EXTENSION IF NOT EXISTS citext SCHEMA pg_catalog;
DROP VIEW IF EXISTS syscat.tables CASCADE;
CREATE VIEW syscat.tables AS
  SELECT n.nspname::citext AS tabschema,
         c.relname::citext AS tabname,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS owner,
         'U'::char(1) AS ownertype,
         (CASE c.relkind WHEN 'v' THEN 'V' WHEN 'm' THEN 'S' WHEN 'f' THEN 'N' ELSE 'T' END)::char(1) AS type,
         'N'::char(1) AS status,
         c.relnatts::smallint AS colcount,
         c.reltuples::bigint AS card,
         NULL::varchar AS tbspace,
         pg_catalog.obj_description(c.oid, 'pg_class')::varchar AS remarks
    FROM pg_catalog.pg_class c
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
   WHERE c.relkind IN ('r', 'p', 'v', 'm', 'f');

CREATE OR REPLACE VIEW syscat.views AS
  SELECT n.nspname::varchar AS viewschema,
         c.relname::varchar AS viewname,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS owner,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS definer,
         'N'::char(1) AS viewcheck,
         (CASE WHEN c.relkind = 'v' AND pg_catalog.pg_relation_is_updatable(c.oid, false) & 8 = 8 THEN 'N' ELSE 'Y' END)::char(1) AS readonly,
         'Y'::char(1) AS valid,
         pg_catalog.pg_get_viewdef(c.oid)::text AS text
    FROM pg_catalog.pg_class c
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
   WHERE c.relkind IN ('v', 'm');

CREATE OR REPLACE VIEW syscat.columns AS
  SELECT n.nspname::varchar AS tabschema,
         c.relname::varchar AS tabname,
         a.attname::varchar AS colname,
         (a.attnum - 1)::smallint AS colno,
         'SYSIBM'::varchar AS typeschema,
         sysibm.db2_typename(a.atttypid) AS typename,
         sysibm.db2_length(a.atttypid, a.atttypmod) AS length,
         sysibm.db2_scale(a.atttypid, a.atttypmod) AS scale,
         pg_catalog.pg_get_expr(d.adbin, d.adrelid)::varchar AS "default",
         (CASE WHEN a.attnotnull THEN 'N' ELSE 'Y' END)::char(1) AS nulls,
         (CASE WHEN a.attidentity <> '' OR pg_catalog.pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%' THEN 'Y' ELSE 'N' END)::char(1) AS identity,
         (CASE WHEN a.attidentity = 'a' OR a.attgenerated = 's' THEN 'A' WHEN a.attidentity = 'd' THEN 'D' ELSE ' ' END)::char(1) AS generated,
         (SELECT array_position(k.conkey, a.attnum)::smallint
            FROM pg_catalog.pg_constraint k WHERE k.conrelid = c.oid AND k.contype = 'p') AS keyseq,
         pg_catalog.col_description(c.oid, a.attnum)::varchar AS remarks,
         (CASE WHEN a.atttypid IN (25, 1042, 1043) THEN 1208 ELSE 0 END)::smallint AS codepage
    FROM pg_catalog.pg_attribute a
    JOIN pg_catalog.pg_class c ON c.oid = a.attrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
    LEFT JOIN pg_catalog.pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
   WHERE a.attnum > 0 AND NOT a.attisdropped AND c.relkind IN ('r', 'p', 'v', 'm', 'f');

CREATE OR REPLACE VIEW syscat.indexes AS
  SELECT ni.nspname::varchar AS indschema,
         ci.relname::varchar AS indname,
         pg_catalog.pg_get_userbyid(ci.relowner)::varchar AS owner,
         nt.nspname::varchar AS tabschema,
         ct.relname::varchar AS tabname,
         (SELECT string_agg('+' || a.attname, '' ORDER BY k.ord)
            FROM unnest(i.indkey::int2[]) WITH ORDINALITY AS k(attnum, ord)
            JOIN pg_catalog.pg_attribute a ON a.attrelid = i.indrelid AND a.attnum = k.attnum)::varchar AS colnames,
         (CASE WHEN i.indisprimary THEN 'P' WHEN i.indisunique THEN 'U' ELSE 'D' END)::char(1) AS uniquerule,
         i.indnatts::smallint AS colcount,
         'REG'::varchar AS indextype,
         pg_catalog.obj_description(ci.oid, 'pg_class')::varchar AS remarks
    FROM pg_catalog.pg_index i
    JOIN pg_catalog.pg_class ci ON ci.oid = i.indexrelid
    JOIN pg_catalog.pg_namespace ni ON ni.oid = ci.relnamespace
    JOIN pg_catalog.pg_class ct ON ct.oid = i.indrelid
    JOIN pg_catalog.pg_namespace nt ON nt.oid = ct.relnamespace;

CREATE OR REPLACE VIEW syscat.indexcoluse AS
  SELECT ni.nspname::varchar AS indschema,
         ci.relname::varchar AS indname,
         a.attname::varchar AS colname,
         k.ord::smallint AS colseq,
         (CASE WHEN (i.indoption[k.ord - 1] & 1) = 1 THEN 'D' ELSE 'A' END)::char(1) AS colorder
    FROM pg_catalog.pg_index i
    JOIN pg_catalog.pg_class ci ON ci.oid = i.indexrelid
    JOIN pg_catalog.pg_namespace ni ON ni.oid = ci.relnamespace
    CROSS JOIN LATERAL unnest(i.indkey::int2[]) WITH ORDINALITY AS k(attnum, ord)
    JOIN pg_catalog.pg_attribute a ON a.attrelid = i.indrelid AND a.attnum = k.attnum;

CREATE OR REPLACE VIEW syscat.keycoluse AS
  SELECT k.conname::varchar AS constname,
         n.nspname::varchar AS tabschema,
         c.relname::varchar AS tabname,
         a.attname::varchar AS colname,
         u.ord::smallint AS colseq
    FROM pg_catalog.pg_constraint k
    JOIN pg_catalog.pg_class c ON c.oid = k.conrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
    CROSS JOIN LATERAL unnest(k.conkey) WITH ORDINALITY AS u(attnum, ord)
    JOIN pg_catalog.pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = u.attnum
   WHERE k.contype IN ('p', 'u', 'f');

CREATE OR REPLACE VIEW syscat."references" AS
  SELECT k.conname::varchar AS constname,
         n.nspname::varchar AS tabschema,
         c.relname::varchar AS tabname,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS owner,
         (SELECT pk.conname FROM pg_catalog.pg_constraint pk
           WHERE pk.conindid = k.conindid AND pk.contype IN ('p', 'u') LIMIT 1)::varchar AS refkeyname,
         rn.nspname::varchar AS reftabschema,
         rc.relname::varchar AS reftabname,
         array_length(k.conkey, 1)::smallint AS colcount,
         (CASE k.confdeltype WHEN 'c' THEN 'C' WHEN 'n' THEN 'N' WHEN 'r' THEN 'R' ELSE 'A' END)::char(1) AS deleterule,
         (CASE k.confupdtype WHEN 'r' THEN 'R' ELSE 'A' END)::char(1) AS updaterule
    FROM pg_catalog.pg_constraint k
    JOIN pg_catalog.pg_class c ON c.oid = k.conrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
    JOIN pg_catalog.pg_class rc ON rc.oid = k.confrelid
    JOIN pg_catalog.pg_namespace rn ON rn.oid = rc.relnamespace
   WHERE k.contype = 'f';

CREATE OR REPLACE VIEW syscat.routines AS
  SELECT n.nspname::varchar AS routineschema,
         p.proname::varchar AS routinename,
         (p.proname || '_' || p.oid)::varchar AS specificname,
         pg_catalog.pg_get_userbyid(p.proowner)::varchar AS owner,
         p.oid::bigint AS routineid,
         (CASE p.prokind WHEN 'p' THEN 'P' ELSE 'F' END)::char(1) AS routinetype,
         (CASE WHEN p.prokind = 'a' THEN 'C' WHEN p.prokind = 'p' THEN ' ' WHEN p.proretset THEN 'T' ELSE 'S' END)::char(1) AS functiontype,
         (CASE WHEN l.lanname IN ('sql', 'plpgsql') THEN 'Q' WHEN l.lanname = 'internal' THEN 'S' ELSE 'E' END)::char(1) AS origin,
         upper(l.lanname)::varchar AS language,
         p.pronargs::smallint AS parm_count,
         (CASE WHEN p.prokind = 'p' THEN NULL ELSE sysibm.db2_typename(p.prorettype) END) AS return_typename,
         p.prosrc::text AS text,
         pg_catalog.obj_description(p.oid, 'pg_proc')::varchar AS remarks
    FROM pg_catalog.pg_proc p
    JOIN pg_catalog.pg_namespace n ON n.oid = p.pronamespace
    JOIN pg_catalog.pg_language l ON l.oid = p.prolang
   WHERE p.prokind IN ('f', 'p', 'a');

CREATE OR REPLACE VIEW syscat.routineparms AS
  SELECT n.nspname::varchar AS routineschema,
         p.proname::varchar AS routinename,
         (p.proname || '_' || p.oid)::varchar AS specificname,
         NULLIF(a.name, '')::varchar AS parmname,
         a.ord::smallint AS ordinal,
         'SYSIBM'::varchar AS typeschema,
         sysibm.db2_typename(a.typ) AS typename,
         sysibm.db2_length(a.typ, -1) AS length,
         0::smallint AS scale,
         (CASE COALESCE(a.mode, 'i') WHEN 'o' THEN 'O' WHEN 'b' THEN 'B' WHEN 't' THEN 'C' ELSE 'P' END)::char(1) AS rowtype
    FROM pg_catalog.pg_proc p
    JOIN pg_catalog.pg_namespace n ON n.oid = p.pronamespace
    CROSS JOIN LATERAL unnest(COALESCE(p.proallargtypes, p.proargtypes::oid[]), p.proargmodes::text[], p.proargnames)
         WITH ORDINALITY AS a(typ, mode, name, ord)
   WHERE p.prokind IN ('f', 'p') AND a.typ IS NOT NULL;

CREATE OR REPLACE VIEW syscat.procedures AS
  SELECT routineschema AS procschema, routinename AS procname, specificname, parm_count, language, text, remarks
    FROM syscat.routines WHERE routinetype = 'P';

-- SYSIBM (DB2 for z/OS) forms used by the provider.
CREATE OR REPLACE VIEW sysibm.systables AS
  SELECT tabschema AS creator, tabname AS name, type, colcount, card, remarks
    FROM syscat.tables;

CREATE OR REPLACE VIEW sysibm.syscolumns AS
  SELECT colname AS name, tabname AS tbname, tabschema AS tbcreator, colno, typename AS coltype,
         length, scale, nulls, COALESCE(keyseq, 0)::smallint AS keyseq, "default" AS default_value, remarks
    FROM syscat.columns;

CREATE OR REPLACE VIEW sysibm.sysroutines AS
  SELECT routineschema AS schema, routinename AS name, specificname, routinetype, functiontype, origin, parm_count AS parm_count
    FROM syscat.routines;

CREATE OR REPLACE VIEW sysibm.syssequences AS
  SELECT n.nspname::varchar AS seqschema, c.relname::varchar AS seqname, s.seqstart AS start,
         s.seqincrement AS increment, s.seqmin AS minvalue, s.seqmax AS maxvalue
    FROM pg_catalog.pg_sequence s
    JOIN pg_catalog.pg_class c ON c.oid = s.seqrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace;

CREATE OR REPLACE VIEW sysibm.systriggers AS
  SELECT n.nspname::varchar AS schema, t.tgname::varchar AS name, c.relname::varchar AS tbname,
         n.nspname::varchar AS tbowner, pg_catalog.pg_get_triggerdef(t.oid)::text AS text
    FROM pg_catalog.pg_trigger t
    JOIN pg_catalog.pg_class c ON c.oid = t.tgrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
   WHERE NOT t.tgisinternal;

-- CALL SYSIBM.SQLFUNCTIONS(catalog, schema pattern, name pattern, options): user functions. Schema
-- and name patterns match whatever the case, as for the Tables and Procedures collections.
CREATE OR REPLACE FUNCTION sysibm.sqlfunctions(catalog varchar, schema_pattern varchar, name_pattern varchar, options varchar)
RETURNS TABLE ("FUNCTION_CAT" varchar, "FUNCTION_SCHEM" varchar, "FUNCTION_NAME" varchar, "REMARKS" varchar,
               "FUNCTION_TYPE" smallint, "SPECIFIC_NAME" varchar)
LANGUAGE sql STABLE AS $$
  SELECT current_database()::varchar, r.routineschema, r.routinename, r.remarks,
         (CASE WHEN r.functiontype = 'T' THEN 2 ELSE 1 END)::smallint, r.specificname
    FROM syscat.routines r
    JOIN syscat.schemata s ON s.schemaname = r.routineschema
   WHERE r.routinetype = 'F' AND s.definertype = 'U'
     AND upper(r.routineschema) LIKE upper(COALESCE(schema_pattern, '%'))
     AND upper(r.routinename) LIKE upper(COALESCE(name_pattern, '%'))
     AND (catalog IS NULL OR catalog = current_database())
   ORDER BY 2, 3, 6
$$;

-- CALL SYSIBM.SQLFUNCTIONCOLS(catalog, schema, function, parameter patterns, options): their
-- parameters (COLUMN_TYPE 1 input, 2 in/out, 4 output, 5 result).
CREATE OR REPLACE FUNCTION sysibm.sqlfunctioncols(catalog varchar, schema_pattern varchar, function_pattern varchar,
                                                  parameter_pattern varchar, options varchar)
RETURNS TABLE ("FUNCTION_CAT" varchar, "FUNCTION_SCHEM" varchar, "FUNCTION_NAME" varchar, "COLUMN_NAME" varchar,
               "COLUMN_TYPE" smallint, "DATA_TYPE" smallint, "TYPE_NAME" varchar, "COLUMN_SIZE" integer,
               "DECIMAL_DIGITS" smallint, "NULLABLE" smallint, "REMARKS" varchar, "ORDINAL_POSITION" integer,
               "IS_NULLABLE" varchar, "SPECIFIC_NAME" varchar)
LANGUAGE sql STABLE AS $$
  SELECT current_database()::varchar, p.routineschema, p.routinename, p.parmname,
         (CASE p.rowtype WHEN 'P' THEN 1 WHEN 'B' THEN 2 WHEN 'O' THEN 4 ELSE 5 END)::smallint,
         NULL::smallint, p.typename, p.length, p.scale, 1::smallint, NULL::varchar, p.ordinal::integer,
         'YES'::varchar, p.specificname
    FROM syscat.routineparms p
    JOIN syscat.routines r ON r.specificname = p.specificname AND r.routineschema = p.routineschema
    JOIN syscat.schemata s ON s.schemaname = r.routineschema
   WHERE r.routinetype = 'F' AND s.definertype = 'U'
     AND upper(p.routineschema) LIKE upper(COALESCE(schema_pattern, '%'))
     AND upper(p.routinename) LIKE upper(COALESCE(function_pattern, '%'))
     AND upper(COALESCE(p.parmname, '')) LIKE upper(COALESCE(parameter_pattern, '%'))
     AND (catalog IS NULL OR catalog = current_database())
   ORDER BY 2, 3, 14, 12
$$;

GRANT USAGE ON SCHEMA sysibm, syscat TO PUBLIC;
GRANT SELECT ON ALL TABLES IN SCHEMA sysibm, syscat TO PUBLIC;

-- DB2's large-object type names, for scripts that create tables with BLOB, CLOB and DBCLOB
-- columns (the stand-in drops their lengths). They live in pg_catalog, which is searched whatever
-- SET CURRENT SCHEMA puts on the search path, as DB2's built-in types are found in any schema.
-- (Databases set up by an earlier script also keep public.blob and public.clob.)
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_catalog.pg_type WHERE typname = 'blob' AND typnamespace = 'pg_catalog'::regnamespace)
    THEN CREATE DOMAIN pg_catalog.blob AS bytea; END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_catalog.pg_type WHERE typname = 'clob' AND typnamespace = 'pg_catalog'::regnamespace)
    THEN CREATE DOMAIN pg_catalog.clob AS text; END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_catalog.pg_type WHERE typname = 'dbclob' AND typnamespace = 'pg_catalog'::regnamespace)
    THEN CREATE DOMAIN pg_catalog.dbclob AS text; END IF;
END $$;

-- DB2 scalar functions that the EF providers write, in pg_catalog for the same reason.
-- LOCATE(search, source[, start]): the 1-based position of search in source from start, 0 if none.
CREATE OR REPLACE FUNCTION pg_catalog.locate(search text, source text) RETURNS integer
LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.strpos(source, search) $$;

CREATE OR REPLACE FUNCTION pg_catalog.locate(search text, source text, start integer) RETURNS integer
LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN p = 0 THEN 0 ELSE p + start - 1 END
    FROM (SELECT pg_catalog.strpos(pg_catalog.substr(source, start), search) AS p) AS x
$$;

-- YEAR, MONTH, DAY of a date or timestamp; HOUR, MINUTE, SECOND also of a time. SECOND is whole
-- seconds.
CREATE OR REPLACE FUNCTION pg_catalog.year(v date) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(YEAR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.year(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(YEAR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.year(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT EXTRACT(YEAR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.month(v date) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(MONTH FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.month(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(MONTH FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.month(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT EXTRACT(MONTH FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.day(v date) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(DAY FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.day(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(DAY FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.day(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT EXTRACT(DAY FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.hour(v time) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(HOUR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.hour(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(HOUR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.hour(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT EXTRACT(HOUR FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.minute(v time) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(MINUTE FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.minute(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT EXTRACT(MINUTE FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.minute(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT EXTRACT(MINUTE FROM v)::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.second(v time) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.floor(EXTRACT(SECOND FROM v))::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.second(v timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.floor(EXTRACT(SECOND FROM v))::integer $$;
CREATE OR REPLACE FUNCTION pg_catalog.second(v timestamptz) RETURNS integer LANGUAGE sql STABLE AS $$ SELECT pg_catalog.floor(EXTRACT(SECOND FROM v))::integer $$;

-- CHAR(integer), as the stand-in writes it (db2_char): the number left-aligned in DB2's fixed
-- width, 6 for SMALLINT, 11 for INTEGER, 20 for BIGINT.
CREATE OR REPLACE FUNCTION pg_catalog.db2_char(v smallint) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.rpad(v::text, 6) $$;
CREATE OR REPLACE FUNCTION pg_catalog.db2_char(v integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.rpad(v::text, 11) $$;
CREATE OR REPLACE FUNCTION pg_catalog.db2_char(v bigint) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.rpad(v::text, 20) $$;

-- ALTER TABLE t DROP PRIMARY KEY, as the stand-in writes it: drops the table's primary key by the
-- name PostgreSQL gave it; SQLSTATE 42888 when the table has none.
CREATE OR REPLACE PROCEDURE sysibm.drop_primary_key(t regclass) LANGUAGE plpgsql AS $$
DECLARE
  k name;
BEGIN
  SELECT conname INTO k FROM pg_catalog.pg_constraint WHERE conrelid = t AND contype = 'p';
  IF k IS NULL THEN
    RAISE EXCEPTION 'The table % does not have a primary key.', t USING ERRCODE = '42888';
  END IF;
  EXECUTE pg_catalog.format('ALTER TABLE %s DROP CONSTRAINT %I', t, k);
END $$;

-- CALL SYSPROC.ADMIN_CMD('REORG TABLE name ...'): DB2 reorganises a table that ALTER TABLE left
-- in reorg-pending state; PostgreSQL leaves no such state, so the table is only looked up (an
-- error if it does not exist). Other commands are refused.
CREATE SCHEMA IF NOT EXISTS sysproc;
GRANT USAGE ON SCHEMA sysproc TO PUBLIC;
CREATE OR REPLACE PROCEDURE sysproc.admin_cmd(command varchar) LANGUAGE plpgsql AS $$
DECLARE
  m text[] := pg_catalog.regexp_match(command, '^\s*REORG\s+TABLE\s+((?:"(?:[^"]|"")+"|[^\s."]+)(?:\s*\.\s*(?:"(?:[^"]|"")+"|[^\s."]+))?)', 'i');
BEGIN
  IF m IS NULL THEN
    RAISE EXCEPTION 'ADMIN_CMD command not supported: %', command USING ERRCODE = '42601';
  END IF;
  PERFORM m[1]::regclass;
END $$;

-- Table constraints: TYPE P primary key, U unique, F foreign key, K check.
CREATE OR REPLACE VIEW syscat.tabconst AS
  SELECT k.conname::varchar AS constname,
         n.nspname::varchar AS tabschema,
         c.relname::varchar AS tabname,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS owner,
         'U'::char(1) AS ownertype,
         (CASE k.contype WHEN 'p' THEN 'P' WHEN 'u' THEN 'U' WHEN 'f' THEN 'F' ELSE 'K' END)::char(1) AS type,
         (CASE WHEN k.convalidated THEN 'Y' ELSE 'N' END)::char(1) AS enforced,
         'Y'::char(1) AS enablequeryopt,
         pg_catalog.obj_description(k.oid, 'pg_constraint')::varchar AS remarks
    FROM pg_catalog.pg_constraint k
    JOIN pg_catalog.pg_class c ON c.oid = k.conrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
   WHERE k.contype IN ('p', 'u', 'f', 'c');

-- Check constraints; TEXT is the condition alone.
CREATE OR REPLACE VIEW syscat.checks AS
  SELECT k.conname::varchar AS constname,
         pg_catalog.pg_get_userbyid(c.relowner)::varchar AS owner,
         'U'::char(1) AS ownertype,
         n.nspname::varchar AS tabschema,
         c.relname::varchar AS tabname,
         'C'::char(1) AS type,
         n.nspname::varchar AS qualifier,
         pg_catalog.pg_get_expr(k.conbin, k.conrelid)::text AS text
    FROM pg_catalog.pg_constraint k
    JOIN pg_catalog.pg_class c ON c.oid = k.conrelid
    JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace
   WHERE k.contype = 'c';

GRANT SELECT ON syscat.tabconst, syscat.checks TO PUBLIC;

-- CALL SYSIBM.SQLCOLUMNS(catalog, schema pattern, table pattern, column pattern, options): the
-- columns of tables, in column order.
CREATE OR REPLACE FUNCTION sysibm.sqlcolumns(catalog varchar, schema_pattern varchar, table_pattern varchar,
                                             column_pattern varchar, options varchar)
RETURNS TABLE ("TABLE_CAT" varchar, "TABLE_SCHEM" varchar, "TABLE_NAME" varchar, "COLUMN_NAME" varchar,
               "TYPE_NAME" varchar, "COLUMN_SIZE" integer, "DECIMAL_DIGITS" smallint, "CHAR_OCTET_LENGTH" integer,
               "ORDINAL_POSITION" integer, "IS_NULLABLE" varchar)
LANGUAGE sql STABLE AS $$
  SELECT current_database()::varchar, c.tabschema, c.tabname, c.colname, c.typename, c.length::integer,
         c.scale::smallint, (CASE WHEN c.typename IN ('CHARACTER', 'VARCHAR', 'CLOB') THEN c.length END)::integer,
         (c.colno + 1)::integer, (CASE c.nulls WHEN 'Y' THEN 'YES' ELSE 'NO' END)::varchar
    FROM syscat.columns c
   WHERE c.tabschema LIKE COALESCE(schema_pattern, '%')
     AND c.tabname LIKE COALESCE(table_pattern, '%')
     AND c.colname LIKE COALESCE(column_pattern, '%')
     AND (catalog IS NULL OR catalog = current_database())
   ORDER BY 2, 3, 9
$$;
