/*
 * Extension helpers over EF Core scaffolding metadata. Store type, default SQL and schema map
 * straight onto model properties, while max length, precision, scale and the primary-key ordinal
 * are kept as annotations on the column. The ordinal annotation is a temporary marker:
 * GetPrimaryKeyOrdinal reads it, and RemovePrimaryKeyOrdinal deletes it, as the model factory's
 * OrderPrimaryKeyColumns does after sorting key columns.
 */
using System;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace Devart.Common.Entity.Design
{
    internal static class DatabaseColumnExtensions
    {
        private const string PrimaryKeyOrdinalAnnotation = "Devart:PrimaryKeyOrdinal";
        private const string MaxLengthAnnotation = "MaxLength";
        private const string PrecisionAnnotation = "Precision";
        private const string ScaleAnnotation = "Scale";

        public static void SetStoreType(this DatabaseColumn column, string value)
        {
            column.StoreType = value;
        }
        public static string GetStoreType(this DatabaseColumn column)
        {
            return column.StoreType;
        }
        public static void SetDefaultValueSql(this DatabaseColumn column, string value)
        {
            column.DefaultValueSql = value;
        }

        public static string GetDefaultValueSql(this DatabaseColumn column)
        {
            return column.DefaultValueSql;
        }

        /// <summary>
        /// Indexer assignment adds or replaces the annotation, so repeated calls keep the last
        /// value.
        /// </summary>
        public static void SetMaxLength(this DatabaseColumn column, int value)
        {
            column[MaxLengthAnnotation] = value;
        }

        /// <summary>
        /// Returns 0 when no length was set; a stored value must be a boxed int, because it is
        /// unboxed directly.
        /// </summary>
        public static int GetMaxLength(this DatabaseColumn column)
        {
            var annotation = column.FindAnnotation(MaxLengthAnnotation);
            if (annotation == null)
            {
                return 0;
            }
            else
            {
                return (int)annotation.Value;
            }
        }

        /// <summary>
        /// Does nothing when the annotation is absent.
        /// </summary>
        public static void RemoveMaxLength(this DatabaseColumn column)
        {
            if (column.FindAnnotation(MaxLengthAnnotation) != null)
                column.RemoveAnnotation(MaxLengthAnnotation);
        }

        public static void SetPrecision(this DatabaseColumn column, int value)
        {
            column[PrecisionAnnotation] = value;
        }
        public static void SetScale(this DatabaseColumn column, int value)
        {
            column[ScaleAnnotation] = value;
        }
        public static void SetPrimaryKeyOrdinal(this DatabaseColumn column, int value)
        {
        }
        /// <summary>
        /// AddAnnotation fails if the annotation already exists, so a second ordinal needs
        /// RemovePrimaryKeyOrdinal first.
        /// </summary>
        public static void AddPrimaryKeyOrdinal(this DatabaseColumn column, int value)
        {
            column.AddAnnotation(PrimaryKeyOrdinalAnnotation, value);
        }
        /// <summary>
        /// Prefers the annotation, converted with Convert.ToInt32 so any numeric type works.
        /// Otherwise it returns the column's 1-based position in its table's primary key, or 0 when
        /// the column is not in the key. Example: the second key column with no annotation gives 2.
        /// The fallback requires column.Table to be set.
        /// </summary>
        public static int GetPrimaryKeyOrdinal(this DatabaseColumn column)
        {
            Microsoft.EntityFrameworkCore.Infrastructure.Annotation annotation = column.FindAnnotation(PrimaryKeyOrdinalAnnotation);
            if (annotation != null)
            {
                return Convert.ToInt32(annotation.Value);
            }
            DatabasePrimaryKey primaryKey = column.Table.PrimaryKey;
            if (primaryKey == null || primaryKey.Columns.Count == 0 || !primaryKey.Columns.Contains(column))
            {
                return 0;
            }
            return primaryKey.Columns.IndexOf(column) + 1;
        }

        public static void RemovePrimaryKeyOrdinal(this DatabaseColumn column)
        {
            if (column.FindAnnotation(PrimaryKeyOrdinalAnnotation) != null)
                column.RemoveAnnotation(PrimaryKeyOrdinalAnnotation);
        }
    }

    internal static class DatabaseTableExtensions
    {
        public static void SetSchema(this DatabaseTable table, string schema)
        {
            table.Schema = schema;
        }

        public static string GetSchema(this DatabaseTable table)
        {
            return table.Schema;
        }
    }
}
