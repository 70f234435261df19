/*
 * Store type codes of the entity provider. The values are the codes that the manifest's
 * GetDb2TypeCode returns for the store type names, so a code can travel as an int in the
 * expression model and be cast back here.
 */
namespace Devart.Data.DB2.Entity
{
  public enum DB2EntityDbType
  {
    Default = 0,
    SmallInt = 1,
    Integer = 2,
    BigInt = 3,
    Real = 4,
    Double = 5,
    Float = 6,
    Decimal = 7,
    Numeric = 8,
    Date = 9,
    Time = 10,
    Timestamp = 11,
    Char = 12,
    VarChar = 13,
    LongVarChar = 14,
    Binary = 15,
    VarBinary = 16,
    LongVarBinary = 17,
    Graphic = 18,
    VarGraphic = 19,
    LongVarGraphic = 20,
    Clob = 21,
    Blob = 22,
    DbClob = 23,
    DataLink = 24,
    RowId = 25,
    Xml = 26,
    DecFloat = 28,
    TimestampWithTimeZone = 32,
    YesNoCharAsBoolean = 40,
    SmallintAsBoolean = 41,
    Guid = 42
  }
}
