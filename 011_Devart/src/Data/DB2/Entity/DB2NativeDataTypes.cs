/*
 * Defines DB2 column types twice: Db2TypeCode gives each an integer code and Db2TypeNames gives
 * its lower-case SQL spelling, where multi-word types such as long varchar for bit data keep their
 * spaces. Most enum members have a name constant with the same identifier, but not all: Guid2 sits
 * beside Guid, YesNoChar beside YesNoCharAsBoolean, and BlobMax has no enum member.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace Devart.Data.DB2.Entity
{
  internal enum Db2TypeCode
  {
    /// <summary>
    /// Codes 0 to 29 run without gaps; 30 and 34 to 39 are unused, so past RowId the codes cannot
    /// serve as dense array indexes.
    /// </summary>
    Smallint = 0, 
    Integer = 1, 
    BigInt = 2, 
    Real = 3, 
    Float = 4, 
    Double = 5, 
    DecFloat = 6, 
    Decimal = 7, 
    Numeric = 8, 
    Char = 9, 
    VarChar = 10, 
    LongVarChar = 11, 
    Clob = 12, 
    Graphic = 13, 
    VarGraphic = 14, 
    LongVarGraphic = 15, 
    DbClob = 16, 
    Xml = 17, 
    CharForBitData = 18, 
    VarCharForBitData = 19, 
    LongVarCharForBitData = 20, 
    Blob = 21, 
    Binary = 22, 
    VarBinary = 23, 
    Timestamp = 24, 
    Date = 25, 
    Time = 26, 
    TimestampWithTimeZone = 27, 
    DataLink = 28, 
    RowId = 29, 
    Byte = 31, 
    SByte = 32, 
    Guid2 = 33, 
    Boolean = 40, 
    YesNoChar = 41, 
    DbClobMax = 42, 
  }
  
  /// <summary>
  /// Values are plain lower-case text; the two (max) entries include the parenthesised length as
  /// part of the name.
  /// </summary>
  internal static class Db2TypeNames 
  {
    
    public const string Smallint = "smallint";

    public const string Integer = "integer";

    public const string BigInt = "bigint";

    public const string Real = "real";

    public const string Float = "float";

    public const string Double = "double";

    public const string DecFloat = "decfloat";

    public const string Decimal = "decimal";

    public const string Numeric = "numeric";

    public const string Char = "char";

    public const string VarChar = "varchar";

    public const string LongVarChar = "long varchar";

    public const string Clob = "clob";

    public const string Graphic = "graphic";

    public const string VarGraphic = "vargraphic";

    public const string LongVarGraphic = "long vargraphic";

    public const string DbClob = "dbclob";

    public const string Xml = "xml";

    public const string CharForBitData = "char for bit data";

    public const string VarCharForBitData = "varchar for bit data";

    public const string LongVarCharForBitData = "long varchar for bit data";

    public const string Blob = "blob";

    public const string Binary = "binary";

    public const string VarBinary = "varbinary";

    public const string Timestamp = "timestamp";

    public const string Date = "date";

    public const string Time = "time";

    /// <summary>
    /// One of several values made of more than one word, so splitting on whitespace breaks it apart
    /// instead of yielding one type name.
    /// </summary>
    public const string TimestampWithTimeZone = "timestamp with time zone";

    public const string DataLink = "datalink";

    public const string RowId = "rowid";

    public const string Byte = "byte";

    public const string SByte = "sbyte";

    public const string Guid = "guid";

    public const string Boolean = "boolean";

    public const string YesNoCharAsBoolean = "yes no char as boolean";

    public const string DbClobMax = "dbclob(max)";

    public const string BlobMax = "blob(max)";


  }
}
