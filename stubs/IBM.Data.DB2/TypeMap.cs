// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// Type mapping between PostgreSQL types (as Npgsql names them), the driver's DB2Type, the DB2
// type names, Npgsql parameter types and the IBM.Data.DB2Types value structures.
using System;
using System.Data;
using System.Globalization;
using IBM.Data.DB2Types;
using NpgsqlTypes;

namespace IBM.Data.DB2
{
  internal static class TypeMap
  {
    /// <summary>
    /// The DB2 type of a PostgreSQL type name such as "integer" or "character varying(20)".
    /// </summary>
    internal static DB2Type FromPgName(string pgName)
    {
      if (string.IsNullOrEmpty(pgName))
        return DB2Type.Invalid;
      string name = pgName;
      int paren = name.IndexOf('(');
      if (paren >= 0)
      {
        int close = name.IndexOf(')', paren);
        name = name.Substring(0, paren) + (close >= 0 ? name.Substring(close + 1) : "");
      }
      name = name.Trim().ToLowerInvariant();
      if (name.EndsWith("[]", StringComparison.Ordinal))
        return DB2Type.Invalid;
      switch (name)
      {
        case "smallint": case "int2":
          return DB2Type.SmallInt;
        case "integer": case "int4": case "int": case "serial":
          return DB2Type.Integer;
        case "bigint": case "int8": case "bigserial":
          return DB2Type.BigInt;
        case "real": case "float4":
          return DB2Type.Real;
        case "double precision": case "float8":
          return DB2Type.Double;
        case "numeric": case "decimal": case "money":
          return DB2Type.Decimal;
        case "date":
          return DB2Type.Date;
        case "time without time zone": case "time":
          return DB2Type.Time;
        case "timestamp without time zone": case "timestamp":
          return DB2Type.Timestamp;
        case "timestamp with time zone": case "timestamptz":
          return DB2Type.TimeStampWithTimeZone;
        case "character": case "char": case "bpchar": case "\"char\"":
          return DB2Type.Char;
        case "character varying": case "varchar": case "text": case "name": case "citext":
          return DB2Type.VarChar;
        case "json": case "jsonb": case "clob":
          return DB2Type.Clob;
        case "dbclob":
          return DB2Type.DbClob;
        case "bytea": case "blob":
          return DB2Type.Blob;
        case "xml":
          return DB2Type.Xml;
        default:
          return DB2Type.Invalid;
      }
    }

    /// <summary>
    /// The DB2 name of a type; for a PostgreSQL type without a DB2 counterpart its own name.
    /// </summary>
    internal static string DB2Name(DB2Type type, string pgName)
    {
      switch (type)
      {
        case DB2Type.SmallInt: return "SMALLINT";
        case DB2Type.Integer: return "INTEGER";
        case DB2Type.BigInt: return "BIGINT";
        case DB2Type.Real: return "REAL";
        case DB2Type.Double: return "DOUBLE";
        case DB2Type.Float: return "FLOAT";
        case DB2Type.Decimal: return "DECIMAL";
        case DB2Type.Numeric: return "NUMERIC";
        case DB2Type.DecimalFloat: return "DECFLOAT";
        case DB2Type.Date: return "DATE";
        case DB2Type.Time: return "TIME";
        case DB2Type.Timestamp: return "TIMESTAMP";
        case DB2Type.TimeStampWithTimeZone: return "TIMESTAMP WITH TIME ZONE";
        case DB2Type.Char: return "CHAR";
        case DB2Type.VarChar: return "VARCHAR";
        case DB2Type.LongVarChar: return "LONG VARCHAR";
        case DB2Type.Clob: return "CLOB";
        case DB2Type.DbClob: return "DBCLOB";
        case DB2Type.Graphic: return "GRAPHIC";
        case DB2Type.VarGraphic: return "VARGRAPHIC";
        case DB2Type.LongVarGraphic: return "LONG VARGRAPHIC";
        case DB2Type.Binary: return "BINARY";
        case DB2Type.VarBinary: return "VARBINARY";
        case DB2Type.LongVarBinary: return "LONG VARBINARY";
        case DB2Type.Blob: return "BLOB";
        case DB2Type.Xml: return "XML";
        case DB2Type.RowId: return "ROWID";
        default: return pgName == null ? "" : pgName.ToUpperInvariant();
      }
    }

    internal static bool IsLong(DB2Type type)
    {
      switch (type)
      {
        case DB2Type.Clob: case DB2Type.DbClob: case DB2Type.Blob: case DB2Type.Xml:
        case DB2Type.LongVarChar: case DB2Type.LongVarBinary: case DB2Type.LongVarGraphic:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// The Npgsql parameter type for a DB2 type; null leaves the choice to Npgsql (by value).
    /// </summary>
    internal static NpgsqlDbType? ToNpgsql(DB2Type type)
    {
      switch (type)
      {
        case DB2Type.SmallInt: return NpgsqlDbType.Smallint;
        case DB2Type.Integer: return NpgsqlDbType.Integer;
        case DB2Type.BigInt: return NpgsqlDbType.Bigint;
        case DB2Type.Real: case DB2Type.Real370: return NpgsqlDbType.Real;
        case DB2Type.Double: case DB2Type.Float: return NpgsqlDbType.Double;
        case DB2Type.Decimal: case DB2Type.Numeric: case DB2Type.DecimalFloat: return NpgsqlDbType.Numeric;
        case DB2Type.Date: return NpgsqlDbType.Date;
        case DB2Type.Time: return NpgsqlDbType.Time;
        case DB2Type.Timestamp: return NpgsqlDbType.Timestamp;
        case DB2Type.TimeStampWithTimeZone: return NpgsqlDbType.TimestampTz;
        case DB2Type.Char: case DB2Type.Graphic:
        case DB2Type.VarChar: case DB2Type.LongVarChar: case DB2Type.VarGraphic: case DB2Type.LongVarGraphic:
        case DB2Type.Clob: case DB2Type.DbClob: case DB2Type.Datalink:
          return NpgsqlDbType.Varchar;
        case DB2Type.Binary: case DB2Type.VarBinary: case DB2Type.LongVarBinary: case DB2Type.Blob: case DB2Type.RowId:
          return NpgsqlDbType.Bytea;
        case DB2Type.Xml: return NpgsqlDbType.Xml;
        default: return null;
      }
    }

    /// <summary>
    /// The CLR type of the values of a DB2 type.
    /// </summary>
    internal static Type ClrType(DB2Type type)
    {
      switch (type)
      {
        case DB2Type.SmallInt: return typeof(short);
        case DB2Type.Integer: return typeof(int);
        case DB2Type.BigInt: return typeof(long);
        case DB2Type.Real: case DB2Type.Real370: return typeof(float);
        case DB2Type.Double: case DB2Type.Float: return typeof(double);
        case DB2Type.Decimal: case DB2Type.Numeric: case DB2Type.DecimalFloat: return typeof(decimal);
        case DB2Type.Date: case DB2Type.Timestamp: return typeof(DateTime);
        case DB2Type.Time: return typeof(TimeSpan);
        case DB2Type.TimeStampWithTimeZone: return typeof(DateTimeOffset);
        case DB2Type.Binary: case DB2Type.VarBinary: case DB2Type.LongVarBinary: case DB2Type.Blob: case DB2Type.RowId:
          return typeof(byte[]);
        case DB2Type.Invalid: return null;
        default: return typeof(string);
      }
    }

    internal static DB2Type FromDbType(DbType dbType)
    {
      switch (dbType)
      {
        case DbType.Int16: case DbType.Byte: case DbType.SByte: case DbType.Boolean: return DB2Type.SmallInt;
        case DbType.Int32: case DbType.UInt16: return DB2Type.Integer;
        case DbType.Int64: case DbType.UInt32: case DbType.UInt64: return DB2Type.BigInt;
        case DbType.Single: return DB2Type.Real;
        case DbType.Double: return DB2Type.Double;
        case DbType.Decimal: case DbType.Currency: case DbType.VarNumeric: return DB2Type.Decimal;
        case DbType.Date: return DB2Type.Date;
        case DbType.Time: return DB2Type.Time;
        case DbType.DateTime: case DbType.DateTime2: return DB2Type.Timestamp;
        case DbType.DateTimeOffset: return DB2Type.TimeStampWithTimeZone;
        case DbType.StringFixedLength: case DbType.AnsiStringFixedLength: return DB2Type.Char;
        case DbType.String: case DbType.AnsiString: case DbType.Guid: return DB2Type.VarChar;
        case DbType.Binary: return DB2Type.VarBinary;
        case DbType.Xml: return DB2Type.Xml;
        default: return DB2Type.Invalid;
      }
    }

    internal static DbType ToDbType(DB2Type type)
    {
      switch (type)
      {
        case DB2Type.SmallInt: return DbType.Int16;
        case DB2Type.Integer: return DbType.Int32;
        case DB2Type.BigInt: return DbType.Int64;
        case DB2Type.Real: case DB2Type.Real370: return DbType.Single;
        case DB2Type.Double: case DB2Type.Float: return DbType.Double;
        case DB2Type.Decimal: case DB2Type.Numeric: case DB2Type.DecimalFloat: return DbType.Decimal;
        case DB2Type.Date: return DbType.Date;
        case DB2Type.Time: return DbType.Time;
        case DB2Type.Timestamp: return DbType.DateTime;
        case DB2Type.TimeStampWithTimeZone: return DbType.DateTimeOffset;
        case DB2Type.Char: case DB2Type.Graphic: return DbType.StringFixedLength;
        case DB2Type.Binary: case DB2Type.VarBinary: case DB2Type.LongVarBinary: case DB2Type.Blob: case DB2Type.RowId:
          return DbType.Binary;
        case DB2Type.Xml: return DbType.Xml;
        case DB2Type.Invalid: return DbType.Object;
        default: return DbType.String;
      }
    }

    /// <summary>
    /// The DB2 type of a parameter value when none was set.
    /// </summary>
    internal static DB2Type FromValue(object value)
    {
      if (value == null || value is DBNull)
        return DB2Type.Invalid;
      if (value is DB2String || value is DB2Clob) return value is DB2Clob ? DB2Type.Clob : DB2Type.VarChar;
      if (value is DB2Int16) return DB2Type.SmallInt;
      if (value is DB2Int32) return DB2Type.Integer;
      if (value is DB2Int64) return DB2Type.BigInt;
      if (value is DB2Real) return DB2Type.Real;
      if (value is DB2Real370) return DB2Type.Real370;
      if (value is DB2Double) return DB2Type.Double;
      if (value is DB2Decimal) return DB2Type.Decimal;
      if (value is DB2DecimalFloat) return DB2Type.DecimalFloat;
      if (value is DB2Date) return DB2Type.Date;
      if (value is DB2Time) return DB2Type.Time;
      if (value is DB2TimeStamp) return DB2Type.Timestamp;
      if (value is DB2TimeStampOffset) return DB2Type.TimeStampWithTimeZone;
      if (value is DB2Binary) return DB2Type.VarBinary;
      if (value is DB2Blob) return DB2Type.Blob;
      if (value is DB2RowId) return DB2Type.RowId;
      if (value is DB2Xml) return DB2Type.Xml;
      switch (Type.GetTypeCode(value.GetType()))
      {
        case TypeCode.Int16: case TypeCode.Byte: case TypeCode.SByte: return DB2Type.SmallInt;
        case TypeCode.Int32: case TypeCode.UInt16: return DB2Type.Integer;
        case TypeCode.Int64: case TypeCode.UInt32: case TypeCode.UInt64: return DB2Type.BigInt;
        case TypeCode.Single: return DB2Type.Real;
        case TypeCode.Double: return DB2Type.Double;
        case TypeCode.Decimal: return DB2Type.Decimal;
        case TypeCode.DateTime: return DB2Type.Timestamp;
        case TypeCode.String: case TypeCode.Char: return DB2Type.VarChar;
      }
      if (value is TimeSpan) return DB2Type.Time;
      if (value is DateTimeOffset) return DB2Type.TimeStampWithTimeZone;
      if (value is byte[]) return DB2Type.VarBinary;
      if (value is Guid) return DB2Type.VarChar;
      return DB2Type.Invalid;
    }

    /// <summary>
    /// The plain CLR value of a DB2Types structure (DBNull for a null one); other values as given.
    /// </summary>
    internal static object Unwrap(object value)
    {
      if (value == null)
        return DBNull.Value;
      if (value is DB2String) { DB2String v = (DB2String)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Clob) { DB2Clob v = (DB2Clob)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Int16) { DB2Int16 v = (DB2Int16)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Int32) { DB2Int32 v = (DB2Int32)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Int64) { DB2Int64 v = (DB2Int64)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Real) { DB2Real v = (DB2Real)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Real370) { DB2Real370 v = (DB2Real370)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Double) { DB2Double v = (DB2Double)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Decimal) { DB2Decimal v = (DB2Decimal)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2DecimalFloat) { DB2DecimalFloat v = (DB2DecimalFloat)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Date) { DB2Date v = (DB2Date)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Time) { DB2Time v = (DB2Time)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2TimeStamp) { DB2TimeStamp v = (DB2TimeStamp)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2TimeStampOffset) { DB2TimeStampOffset v = (DB2TimeStampOffset)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Binary) { DB2Binary v = (DB2Binary)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Blob) { DB2Blob v = (DB2Blob)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2RowId) { DB2RowId v = (DB2RowId)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      if (value is DB2Xml) { DB2Xml v = (DB2Xml)value; return v.IsNull ? DBNull.Value : (object)v.GetString(); }
      if (value is DB2XsrObjectId) { DB2XsrObjectId v = (DB2XsrObjectId)value; return v.IsNull ? DBNull.Value : (object)v.Value; }
      return value;
    }

    /// <summary>
    /// Converts a parameter value to the CLR type that Npgsql expects for the DB2 type.
    /// </summary>
    internal static object ConvertForType(object value, DB2Type type)
    {
      if (value == null || value is DBNull)
        return DBNull.Value;
      CultureInfo ci = CultureInfo.InvariantCulture;
      switch (type)
      {
        case DB2Type.SmallInt: return value is bool ? (short)((bool)value ? 1 : 0) : Convert.ToInt16(value, ci);
        case DB2Type.Integer: return value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value, ci);
        case DB2Type.BigInt: return Convert.ToInt64(value, ci);
        case DB2Type.Real: case DB2Type.Real370: return Convert.ToSingle(value, ci);
        case DB2Type.Double: case DB2Type.Float: return Convert.ToDouble(value, ci);
        case DB2Type.Decimal: case DB2Type.Numeric: case DB2Type.DecimalFloat: return Convert.ToDecimal(value, ci);
        case DB2Type.Date:
        case DB2Type.Timestamp:
          if (value is DateTimeOffset) return ((DateTimeOffset)value).DateTime;
          if (value is string) return DB2TimeStamp.Parse((string)value).Value;
          return Convert.ToDateTime(value, ci);
        case DB2Type.Time:
          if (value is DateTime) return ((DateTime)value).TimeOfDay;
          if (value is string) return DB2Time.Parse((string)value).Value;
          return (TimeSpan)value;
        case DB2Type.TimeStampWithTimeZone:
          if (value is DateTime) return new DateTimeOffset((DateTime)value);
          if (value is string) return DB2TimeStampOffset.Parse((string)value).Value;
          return (DateTimeOffset)value;
        case DB2Type.Binary: case DB2Type.VarBinary: case DB2Type.LongVarBinary: case DB2Type.Blob: case DB2Type.RowId:
          if (value is Guid) return ((Guid)value).ToByteArray();
          return (byte[])value;
        case DB2Type.Invalid: return value;
        default:
          if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", ci);
          return Convert.ToString(value, ci);
      }
    }
  }
}
