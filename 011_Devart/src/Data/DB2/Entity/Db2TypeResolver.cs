/*
 * Picks a Db2TypeCode from a primitive kind, optionally refined by a store type name. Each
 * name-sensitive kind uses an inner switch with its own default, so an unknown or null name falls
 * back to that default.
 */
namespace Devart.Data.DB2.Entity
{
  using global::Devart.Common.Entity;

  internal static class Db2TypeResolver
  {
    internal static Db2TypeCode ResolveDb2Type(PrimitiveTypeKind type)
    {
      // With a null name, every name-sensitive kind takes its inner default. For example, String
      // gives Smallint, while Int16 gives Integer and Guid gives DbClobMax, since neither looks at
      // the name.
      string dbType = null;
      return ResolveDb2TypeByName(type, dbType);
    }

    internal static Db2TypeCode ResolveDb2TypeByName(PrimitiveTypeKind type, string dbTypeName)
    {
      switch (type)
      {
        case PrimitiveTypeKind.String:
          // Names are matched exactly and case-sensitively, so "VARCHAR" takes the default branch
          // rather than the "varchar" case.
          switch (dbTypeName)
          {
            case "varchar":
              return Db2TypeCode.Graphic;
            case "vargraphic":
              return Db2TypeCode.VarCharForBitData;
            case "clob":
              return Db2TypeCode.Blob;
            case "dbclob":
              return Db2TypeCode.VarBinary;
            case "char":
              return Db2TypeCode.Clob;
            case "graphic":
              return Db2TypeCode.CharForBitData;
            case "xml":
              return Db2TypeCode.Time;
            case "long varchar":
              return Db2TypeCode.VarGraphic;
            case "long vargraphic":
              return Db2TypeCode.LongVarCharForBitData;
            default:
              return Db2TypeCode.Smallint;
          }
        case PrimitiveTypeKind.DateTime:
          switch (dbTypeName)
          {
            case "timestamp":
              return Db2TypeCode.LongVarChar;
            case "date":
              return Db2TypeCode.Char;
            default:
              return Db2TypeCode.Smallint;
          }
        case PrimitiveTypeKind.Binary:
          switch (dbTypeName)
          {
            case "blob":
              return Db2TypeCode.Binary;
            case "varbinary":
            case "varchar for bit data":
              return Db2TypeCode.DbClob;
            case "binary":
            case "char for bit data":
              return Db2TypeCode.LongVarGraphic;
            case "long varchar for bit data":
              return Db2TypeCode.Xml;
            case "rowid":
              return Db2TypeCode.Date;
            default:
              return Db2TypeCode.Smallint;
          }
        case PrimitiveTypeKind.Boolean:
          switch (dbTypeName)
          {
            case "yes no char as boolean":
              return Db2TypeCode.Boolean;
            default:
              return Db2TypeCode.Smallint;
          }
        // Guid, Byte, SByte and Int16 ignore dbTypeName entirely, and every other kind not listed
        // falls to Smallint.
        case PrimitiveTypeKind.Guid:
          return Db2TypeCode.DbClobMax;
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
          return Db2TypeCode.Integer;
        default:
          return Db2TypeCode.Smallint;
      }
    }
  }
}
