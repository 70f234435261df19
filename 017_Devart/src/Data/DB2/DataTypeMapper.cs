/*
 * Translates between three views of a DB2 column type: the DB2Type codes, the wrapper classes in
 * DB2Types, and the IBM provider's own enum and value types, plus a mapping to ADO.NET DbType.
 * ParseTypeName turns a SQL type name into a DB2Type code, which DB2TypeToDbType or GetWrapperType
 * can then map further. FromIbmClrType, WrapProviderValue and UnwrapValue work at runtime on CLR
 * types and values: provider values are wrapped on the way in and unwrapped back to the IBM object
 * on the way out. Every member is static and none touches shared state, so calls need no setup or
 * ordering.
 */
using System;
using System.Data;
using System.Data.Common;



namespace Devart.Data.DB2
{
  /// <summary>
  /// Holds no fields; each method is a pure lookup over its argument.
  /// </summary>
  internal class DataTypeMapper
  {
    #region GetWrapperType

    /// <summary>
    /// Maps a DB2Type code to the wrapper class that represents its values, or null for any code
    /// without a case here, such as Graphic, VarGraphic, Numeric, Float or Datalink, so callers
    /// must handle a null result.
    /// </summary>
    public static System.Type GetWrapperType(DB2Type dbType)
    {
      switch (dbType)
      {
        case DB2Type.BigInt:
          return typeof(DB2Types.Int64Type);
        case DB2Type.Integer:
          return typeof(DB2Types.Int32Type);
        case DB2Type.SmallInt:
          return typeof(DB2Types.Int16Type);
        // All three binary widths share one wrapper; only Blob has its own.
        case DB2Type.VarBinary:
        case DB2Type.Binary:
        case DB2Type.LongVarBinary:
          return typeof(DB2Types.BinaryType);
        case DB2Type.Blob:
          return typeof(DB2Types.BlobType);
        case DB2Type.Clob:
        case DB2Type.DbClob:
          return typeof(DB2Types.ClobType);
        case DB2Type.Date:
          return typeof(DB2Types.DateType);
        case DB2Type.Decimal:
          return typeof(DB2Types.DecimalType);
        case DB2Type.DecimalFloat:
          return typeof(DB2Types.DecimalFloatType);
        case DB2Type.Double:
          return typeof(DB2Types.DoubleType);
        case DB2Type.Real:
          return typeof(DB2Types.RealType);
        case DB2Type.Real370:
          return typeof(DB2Types.Real370Type);
        case DB2Type.RowId:
          return typeof(DB2Types.RowIdType);
        case DB2Type.Char:
        case DB2Type.VarChar:
        case DB2Type.LongVarChar:
          return typeof(DB2Types.DB2StringValue);
        case DB2Type.Time:
          return typeof(DB2Types.DB2TimeValue);
        case DB2Type.Timestamp:
          return typeof(DB2Types.DB2TimeStampValue);
        case DB2Type.TimeStampWithTimeZone:
          return typeof(DB2Types.DB2TimeStampOffsetValue);
        case DB2Type.Xml:
        case DB2Type.BinaryXml:
          return typeof(DB2Types.DB2XmlValue);
        // XsrObjectId values do get a wrapper in FromIbmClrType and WrapProviderValue, but no
        // DB2Type code leads to it here.
        default:
          return null;
      }
    }

    #endregion

    #region FromIbmClrType

    /// <summary>
    /// Same pairing as WrapProviderValue, but on types rather than instances, so schema or field
    /// type lookups report the wrapper class a value will later be wrapped into.
    /// </summary>
    internal static System.Type FromIbmClrType(System.Type type)
    {
      // A null type gives null rather than falling through to the final branch.
      if (type == null)
        return null;

      // Comparisons use exact type equality, so a subclass of an IBM type is not matched and is
      // returned unchanged by the final else.
      if (type == typeof(IBM.Data.DB2Types.DB2Binary))
        return typeof(DB2Types.BinaryType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Blob))
        return typeof(DB2Types.BlobType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Clob))
        return typeof(DB2Types.ClobType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Date))
        return typeof(DB2Types.DateType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Decimal))
        return typeof(DB2Types.DecimalType);
      else if (type == typeof(IBM.Data.DB2Types.DB2DecimalFloat))
        return typeof(DB2Types.DecimalFloatType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Double))
        return typeof(DB2Types.DoubleType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Int16))
        return typeof(DB2Types.Int16Type);
      else if (type == typeof(IBM.Data.DB2Types.DB2Int32))
        return typeof(DB2Types.Int32Type);
      else if (type == typeof(IBM.Data.DB2Types.DB2Int64))
        return typeof(DB2Types.Int64Type);
      else if (type == typeof(IBM.Data.DB2Types.DB2Real))
        return typeof(DB2Types.RealType);
      else if (type == typeof(IBM.Data.DB2Types.DB2Real370))
        return typeof(DB2Types.Real370Type);
      else if (type == typeof(IBM.Data.DB2Types.DB2RowId))
        return typeof(DB2Types.RowIdType);
      else if (type == typeof(IBM.Data.DB2Types.DB2String))
        return typeof(DB2Types.DB2StringValue);
      else if (type == typeof(IBM.Data.DB2Types.DB2Time))
        return typeof(DB2Types.DB2TimeValue);
      else if (type == typeof(IBM.Data.DB2Types.DB2TimeStamp))
        return typeof(DB2Types.DB2TimeStampValue);
      else if (type == typeof(IBM.Data.DB2Types.DB2TimeStampOffset))
        return typeof(DB2Types.DB2TimeStampOffsetValue);
      else if (type == typeof(IBM.Data.DB2Types.DB2Xml))
        return typeof(DB2Types.DB2XmlValue);
      else if (type == typeof(IBM.Data.DB2Types.DB2XsrObjectId))
        return typeof(DB2Types.DB2XsrObjectIdValue);
      else
        return type;
    }

    #endregion

    #region WrapProviderValue

    /// <summary>
    /// Wraps a value read from the IBM provider in the matching DB2Types class by passing it to
    /// that class's constructor; any other value, for example a plain int or string, is returned as
    /// is.
    /// </summary>
    internal static object WrapProviderValue(object value)
    {
      // Null and DBNull.Value pass straight through, so a database NULL is never wrapped.
      if (value == null || value == DBNull.Value)
        return value;

      // The runtime type is taken once and tested by exact equality in the same order as
      // FromIbmClrType, keeping the two methods in agreement.
      Type srcType = value.GetType();
      if (srcType == typeof(IBM.Data.DB2Types.DB2Binary))
        return new DB2Types.BinaryType((IBM.Data.DB2Types.DB2Binary)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Blob))
        return new DB2Types.BlobType((IBM.Data.DB2Types.DB2Blob)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Clob))
        return new DB2Types.ClobType((IBM.Data.DB2Types.DB2Clob)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Date))
        return new DB2Types.DateType((IBM.Data.DB2Types.DB2Date)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Decimal))
        return new DB2Types.DecimalType((IBM.Data.DB2Types.DB2Decimal)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2DecimalFloat))
        return new DB2Types.DecimalFloatType((IBM.Data.DB2Types.DB2DecimalFloat)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Double))
        return new DB2Types.DoubleType((IBM.Data.DB2Types.DB2Double)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Int16))
        return new DB2Types.Int16Type((IBM.Data.DB2Types.DB2Int16)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Int32))
        return new DB2Types.Int32Type((IBM.Data.DB2Types.DB2Int32)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Int64))
        return new DB2Types.Int64Type((IBM.Data.DB2Types.DB2Int64)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Real))
        return new DB2Types.RealType((IBM.Data.DB2Types.DB2Real)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Real370))
        return new DB2Types.Real370Type((IBM.Data.DB2Types.DB2Real370)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2RowId))
        return new DB2Types.RowIdType((IBM.Data.DB2Types.DB2RowId)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2String))
        return new DB2Types.DB2StringValue((IBM.Data.DB2Types.DB2String)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Time))
        return new DB2Types.DB2TimeValue((IBM.Data.DB2Types.DB2Time)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2TimeStamp))
        return new DB2Types.DB2TimeStampValue((IBM.Data.DB2Types.DB2TimeStamp)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2TimeStampOffset))
        return new DB2Types.DB2TimeStampOffsetValue((IBM.Data.DB2Types.DB2TimeStampOffset)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2Xml))
        return new DB2Types.DB2XmlValue((IBM.Data.DB2Types.DB2Xml)value);
      else if (srcType == typeof(IBM.Data.DB2Types.DB2XsrObjectId))
        return new DB2Types.DB2XsrObjectIdValue((IBM.Data.DB2Types.DB2XsrObjectId)value);
      else
        return value;
    }
    #endregion

    #region UnwrapValue
    /// <summary>
    /// Reverses WrapProviderValue for any object implementing INativeWrapper, returning whatever
    /// GetWrappedValue yields; everything else, including null, is returned unchanged.
    /// </summary>
    internal static object UnwrapValue(object value)
    {
      if (value is DB2Types.INativeWrapper)
        return ((DB2Types.INativeWrapper)value).GetWrappedValue();
      else
        return value;
    }
    #endregion

    #region FromIbmType
    /// <summary>
    /// A plain numeric enum cast with no range check, so it relies on both enums giving the same
    /// numeric value to each type, and an undefined number passes through unchanged.
    /// </summary>
    public static DB2Type FromIbmType(IBM.Data.DB2.DB2Type type)
    {
      return (DB2Type)type;
    }
    #endregion

    #region ToIbmType
    /// <summary>
    /// Inverse of FromIbmType, with the same reliance on matching numeric values.
    /// </summary>
    public static IBM.Data.DB2.DB2Type ToIbmType(DB2Type type)
    {
      return (IBM.Data.DB2.DB2Type)type;
    }
    #endregion

    #region ParseTypeName
    /// <summary>
    /// Turns a SQL data type name into a DB2Type code, returning Invalid for null, empty or unknown
    /// names instead of throwing.
    /// </summary>
    public static DB2Type ParseTypeName(string dataTypeName)
    {
      if (String.IsNullOrEmpty(dataTypeName))
        return DB2Type.Invalid;

      // Case and surrounding blanks are ignored: " int " becomes "INT" and then Integer, and a
      // whitespace-only name trims to an empty string, which reaches the default case and yields
      // Invalid.
      string name = dataTypeName.ToUpperInvariant().Trim();

      switch (name)
      {
        case "SMALLINT":
          return DB2Type.SmallInt;
        case "INTEGER":
        case "INT":
          return DB2Type.Integer;
        case "BIGINT":
          return DB2Type.BigInt;
        case "REAL":
          return DB2Type.Real;
        // FLOAT is kept as its own code rather than folded into Double; DB2TypeToDbType then maps
        // it to Double, as the server stores it.
        case "FLOAT":
          return DB2Type.Float;
        case "DOUBLE":
        // Multi-word names must match with single spaces; "DOUBLE  PRECISION" with two spaces is
        // not matched and yields Invalid.
        case "DOUBLE PRECISION":
          return DB2Type.Double;
        case "NUMERIC":
          return DB2Type.Numeric;
        case "DECIMAL":
          return DB2Type.Decimal;
        case "DECFLOAT":
          return DB2Type.DecimalFloat;
        case "CHAR":
        case "CHARACTER":
        // The FOR BIT DATA forms map to the same character codes as their plain forms, not to
        // Binary or VarBinary.
        case "CHAR FOR BIT DATA":
        case "CHARACTER FOR BIT DATA":
          return DB2Type.Char;
        case "VARCHAR":
          return DB2Type.VarChar;
        case "LONG VARCHAR":
          return DB2Type.LongVarChar;
        case "VARCHAR FOR BIT DATA":
          return DB2Type.VarChar;
        case "LONG VARCHAR FOR BIT DATA":
          return DB2Type.LongVarChar;
        case "GRAPHIC":
          return DB2Type.Graphic;
        case "VARGRAPHIC":
          return DB2Type.VarGraphic;
        case "LONG VARGRAPHIC":
          return DB2Type.LongVarGraphic;
        case "CLOB":
          return DB2Type.Clob;
        case "DBCLOB":
          return DB2Type.DbClob;
        case "BINARY":
          return DB2Type.Binary;
        case "VARBINARY":
          return DB2Type.VarBinary;
        case "LONG VARBINARY":
          return DB2Type.LongVarBinary;
        case "BLOB":
          return DB2Type.Blob;
        case "XML":
          return DB2Type.Xml;
        case "BINARYXML":
          return DB2Type.BinaryXml;
        case "ROWID":
          return DB2Type.RowId;
        case "TIME":
          return DB2Type.Time;
        case "DATE":
          return DB2Type.Date;
        case "TIMESTAMP":
          return DB2Type.Timestamp;
        // Three spellings of the time-zone timestamp are accepted, all giving one code.
        case "TIMESTAMP WITH TIME ZONE":
        case "TIMESTAMP WITH TIMEZONE":
        case "TIMESTAMPTZ":
          return DB2Type.TimeStampWithTimeZone;
        case "DATALINK":
          return DB2Type.Datalink;
        // Lengths or precisions such as "VARCHAR(20)" are not stripped, so such names also end
        // here as Invalid.
        default:
          return DB2Type.Invalid;
      }
    }
    #endregion

    #region DB2TypeToDbType
    /// <summary>
    /// Maps a DB2Type code to the ADO.NET DbType; every code ParseTypeName can return has a case
    /// here, so parsing a name and then mapping it, e.g. "decfloat" to DecimalFloat to
    /// DbType.Decimal, never reaches the throwing default.
    /// </summary>
    public static DbType DB2TypeToDbType(DB2Type value)
    {
      switch (value)
      {
        // Only Char becomes a fixed-length string; the graphic and variable-length character codes
        // become plain String.
        case DB2Type.Char:
          return DbType.StringFixedLength;
        case DB2Type.Graphic:
        case DB2Type.LongVarChar:
        case DB2Type.VarChar:
        case DB2Type.LongVarGraphic:
        case DB2Type.VarGraphic:
          return DbType.String;
        case DB2Type.SmallInt:
          return DbType.Int16;
        case DB2Type.Integer:
          return DbType.Int32;
        case DB2Type.BigInt:
          return DbType.Int64;
        case DB2Type.Real:
          return DbType.Single;
        case DB2Type.Real370:
        case DB2Type.Float:
        case DB2Type.Double:
          return DbType.Double;
        case DB2Type.Decimal:
        case DB2Type.Numeric:
        case DB2Type.DecimalFloat:
          return DbType.Decimal;
        case DB2Type.Date:
          return DbType.Date;
        case DB2Type.Time:
          return DbType.Time;
        case DB2Type.Timestamp:
          return DbType.DateTime;
        case DB2Type.TimeStampWithTimeZone:
          return DbType.DateTimeOffset;
        case DB2Type.Clob:
        case DB2Type.DbClob:
          return DbType.String;
        // Blob, the binary widths, BinaryXml and RowId all become DbType.Binary, so the DbType
        // alone cannot tell them apart.
        case DB2Type.Blob:
          return DbType.Binary;
        case DB2Type.Binary:
        case DB2Type.LongVarBinary:
        case DB2Type.VarBinary:
          return DbType.Binary;
        case DB2Type.Xml:
          return DbType.Xml;
        case DB2Type.BinaryXml:
          return DbType.Binary;
        case DB2Type.RowId:
          return DbType.Binary;
        case DB2Type.Datalink:
          return DbType.String;
        case DB2Type.DynArray:
          return DbType.String;
        case DB2Type.Cursor:
          return DbType.Int32;
        // Invalid maps to Object, so an unrecognized name from ParseTypeName still yields a usable
        // DbType.
        case DB2Type.Invalid:
          return DbType.Object;
        // Any code without a case, such as one produced by FromIbmType from an unlisted IBM value,
        // throws here.
        default:
          throw new InvalidOperationException();
      }
    }
    #endregion
  }
}
