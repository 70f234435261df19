/*
 * Chooses the DB2EntityDbType for an EDM type from its primitive kind and its store type name.
 * Strings, dates, binaries and booleans look at the name, which must match the listed lowercase
 * spelling exactly. Guid and the small integers map by kind alone, and every other case yields
 * Default.
 */
using System.Data.Metadata.Edm;
using System;
using Devart.Common.Entity;
using PrimitiveTypeKind = System.Data.Metadata.Edm.PrimitiveTypeKind;

namespace Devart.Data.DB2.Entity
{
    static class DB2TypeExtensions
    {
        /// <summary>
        /// Gets the DB2EntityDbType of a primitive type usage.
        /// Does not support methods and complex types
        /// </summary>
        internal static DB2EntityDbType ToDB2EntityDbType(this TypeUsage typeUsage)
        {
            PrimitiveTypeKind primitiveTypeKind;
            // Methods, complex types and other non-primitive usages fail here with an
            // InvalidOperationException that names the usage.
            if (!TypeUsageHelper.TryGetPrimitiveTypeKind(typeUsage, out primitiveTypeKind))
                throw new InvalidOperationException(String.Format("DB2EntityDbType detection failed: Unexpected TypeUsage: '{0}'.", typeUsage));

            string typeName = typeUsage.EdmType.Name;
            return ToDB2EntityDbType(primitiveTypeKind, typeName);
        }

        internal static DB2EntityDbType ToDB2EntityDbType(PrimitiveTypeKind primitiveTypeKind, string typeName)
        {
            switch (primitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    // Matching is case-sensitive: "vargraphic" gives VarGraphic, while
                    // "VARGRAPHIC" or an unlisted name falls to Default.
                    switch (typeName)
                    {
                        case "varchar": return DB2EntityDbType.VarChar;
                        case "vargraphic": return DB2EntityDbType.VarGraphic;
                        case "clob": return DB2EntityDbType.Clob;
                        case "dbclob": return DB2EntityDbType.DbClob;
                        case "char": return DB2EntityDbType.Char;
                        case "graphic": return DB2EntityDbType.Graphic;
                        case "xml": return DB2EntityDbType.Xml;
                        case "long varchar": return DB2EntityDbType.LongVarChar;
                        case "long vargraphic": return DB2EntityDbType.LongVarGraphic;
                        default:
                            return DB2EntityDbType.Default;
                    }
                case PrimitiveTypeKind.DateTime:
                    switch (typeName)
                    {
                        case "timestamp": return DB2EntityDbType.Timestamp;
                        case "date": return DB2EntityDbType.Date;
                        default:
                            return DB2EntityDbType.Default;
                    }
                case PrimitiveTypeKind.Binary:
                    switch (typeName)
                    {
                        case "blob": return DB2EntityDbType.Blob;
                        case "varbinary":
                        // Two store spellings share one result here: varbinary and varchar for bit
                        // data both give VarBinary, and binary and char for bit data likewise both
                        // give Binary.
                        case "varchar for bit data": return DB2EntityDbType.VarBinary;
                        case "binary":
                        case "char for bit data": return DB2EntityDbType.Binary;
                        case "long varchar for bit data": return DB2EntityDbType.LongVarBinary;
                        case "rowid": return DB2EntityDbType.RowId;
                        default:
                            return DB2EntityDbType.Default;
                    }
                case PrimitiveTypeKind.Boolean:
                    // Only this exact name gives YesNoCharAsBoolean; any other boolean store name
                    // gives Default.
                    if (typeName == "yes no char as boolean")
                        return DB2EntityDbType.YesNoCharAsBoolean;
                    else
                        return DB2EntityDbType.Default;
                case PrimitiveTypeKind.Guid:
                    return DB2EntityDbType.Guid;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                    // Byte, SByte and Int16 all become SmallInt, whatever the store name says.
                    return DB2EntityDbType.SmallInt;
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                case PrimitiveTypeKind.Single:
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Decimal:
                case PrimitiveTypeKind.Time:
                case PrimitiveTypeKind.DateTimeOffset:
                default:
                    // Int32, Int64, floating-point, decimal, time and offset kinds, and any
                    // unlisted kind, get no specific DB2 type.
                    return DB2EntityDbType.Default;
            }
        }
    }
}
