/*
 * Lists lower-case DB2 type name strings. Some span several words, such as "long varchar for bit
 * data", and two end in "(max)".
 */
namespace Devart.Data.DB2.Entity
{
    internal static class Db2TypeNames
    {
        public const string SmallInt = "smallint";
        public const string Integer = "integer";
        public const string BigInt = "bigint";
        public const string Real = "real";
        public const string Float = "float";
        public const string Double = "double";
        public const string DecFloat = "decfloat";
        public const string Decimal = "decimal";
        public const string Numeric = "numeric";
        /// <summary>
        /// "char" is a prefix of "char for bit data", and "varchar" is a prefix of "varchar for bit
        /// data". Match whole strings, because a StartsWith test on the short name also accepts the
        /// long one.
        /// </summary>
        public const string Char = "char";
        public const string VarChar = "varchar";
        /// <summary>
        /// Multi-word names contain single spaces, so splitting on spaces breaks them into separate
        /// tokens such as "long" and "varchar".
        /// </summary>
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
        public const string TimestampWithTimeZone = "timestamp with time zone";
        public const string DataLink = "datalink";
        public const string RowId = "rowid";
        public const string Byte = "byte";
        public const string SByte = "sbyte";
        public const string Guid = "guid";
        public const string Boolean = "boolean";
        /// <summary>
        /// Another multi-word name; it contains four spaces, one between each pair of its five
        /// words.
        /// </summary>
        public const string YesNoCharAsBoolean = "yes no char as boolean";
        /// <summary>
        /// These two keep "(max)" inside the value, so they differ from "dbclob" and "blob" only by
        /// that suffix.
        /// </summary>
        public const string DbClobMax = "dbclob(max)";
        public const string BlobMax = "blob(max)";
    }
}
