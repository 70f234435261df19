/*
 * Wraps a DB2 data reader so that each column comes back as the CLR type of its mapped primitive
 * kind. GetConvertedValue returns DBNull for SQL NULL and otherwise switches on the column's
 * mapping. A column with no mapping list or a null mapping yields the raw provider value. Boolean
 * reads accept 'Y'/'N' text, native booleans or numbers. Tables produced through the base
 * ToDataTable are DB2DataTable instances because of CreateDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity {

  internal class DB2EntityDataReader : global::Devart.Common.Entity.DataReaderWrapper {

    public DB2EntityDataReader(System.Data.Common.DbDataReader reader, List<IKindedValue> typeMappings) : base(reader, typeMappings) {
    }

    public override int GetValues(object[] values) {
      return base.GetValues(values);
    }

    protected override object GetConvertedValue(int index) {
      // Checked first, so none of the typed getters below is ever called on a NULL column.
      if (innerReader.IsDBNull(index))
        return DBNull.Value;
      if (typeMappings != null) {
        IKindedValue mapping = typeMappings[index];
        if (mapping != null) {
          switch (mapping.PrimitiveKind()) {
            case PrimitiveTypeKind.String:
              return this.GetString(index, mapping);
            case PrimitiveTypeKind.Int32:
              return innerReader.GetInt32(index);
            case PrimitiveTypeKind.Int64:
              return innerReader.GetInt64(index);
            case PrimitiveTypeKind.Double:
              return innerReader.GetDouble(index);
            case PrimitiveTypeKind.Decimal:
              return innerReader.GetDecimal(index);
            case PrimitiveTypeKind.DateTime:
              return innerReader.GetDateTime(index);
            case PrimitiveTypeKind.Int16:
              return innerReader.GetInt16(index);
            case PrimitiveTypeKind.SByte:
              // DB2 has no signed byte type here, so the value is read as a 16-bit integer and
              // narrowed.
              return (sbyte)innerReader.GetInt16(index);
            case PrimitiveTypeKind.Byte:
              return innerReader.GetByte(index);
            case PrimitiveTypeKind.Single:
              return innerReader.GetFloat(index);
            case PrimitiveTypeKind.DateTimeOffset:
              return GetDateTimeOffsetValue(index);
            case PrimitiveTypeKind.Time:
              return GetTimeSpanValue(index);
            case PrimitiveTypeKind.Binary:
              // Binary columns are returned as whatever object the provider gives, without a typed
              // getter.
              return innerReader.GetValue(index);
            case PrimitiveTypeKind.Boolean:
              return this.GetBoolean(index, mapping);
            case PrimitiveTypeKind.Guid:
              return innerReader.GetGuid(index);
            default:
              throw ExceptionFactory.ExprNotSupportedUnknownEnum(mapping.PrimitiveKind());
          }
        }
      }
      return innerReader.GetValue(index);
    }

    public override string GetString(int index) {
      IKindedValue propertyType = null;
      if (typeMappings != null) {
        propertyType = typeMappings[index];
      }
      return GetString(index, propertyType);
    }

    /// <summary>
    /// The mapping is accepted but not used; text comes straight from the base reader.
    /// </summary>
    private string GetString(int index, IKindedValue propertyType) {
      return base.GetString(index);
    }

    public override bool GetBoolean(int index) {
      IKindedValue propertyType = null;
      if (typeMappings != null) {
        propertyType = typeMappings[index];
      }
      return GetBoolean(index, propertyType);
    }

    /// <summary>
    /// With a mapping whose Ordinal is 40, the column is read as text: "Y" is true, "N" is false
    /// and anything else throws, e.g. "y", since the comparison is case-sensitive. Otherwise a
    /// native bool column is read directly, and other columns are true when their decimal value is
    /// nonzero (2 gives true). A FormatException gives false.
    /// </summary>
    private bool GetBoolean(int index, IKindedValue propertyType) {
      if (propertyType != null && propertyType.Ordinal() == 40) {
        string str = innerReader.GetString(index);
        if (str == "Y")
          return true;
        if (str == "N")
          return false;
        throw new InvalidOperationException(string.Format("Value '{0}' is not compatible with the type '{1}'.", str, "yes no char as boolean"));
      }
      if (innerReader.GetFieldType(index) == typeof(bool))
        return innerReader.GetBoolean(index);
      try {
        return innerReader.GetDecimal(index) != Decimal.Zero;
      }
      catch (FormatException) {
        return false;
      }
    }

    protected override TimeSpan GetTimeSpanValue(int index) {
      return (TimeSpan)innerReader.GetValue(index);
    }

    protected override DateTimeOffset GetDateTimeOffsetValue(int index) {
      return Reader.GetDateTimeOffset(index);
    }

    /// <summary>
    /// Assumes the wrapped reader is a DB2DataReader; otherwise the cast throws.
    /// </summary>
    private new DB2DataReader Reader { get { return (DB2DataReader)innerReader; } }

    /// <summary>
    /// Casting works because CreateDataTable below produces DB2DataTable instances.
    /// </summary>
    public DbDataTable ToDb2DataTable() {
      return (DB2DataTable)ToDataTable();
    }

    protected override DbDataTable CreateDataTable() {
      return new DB2DataTable();
    }
  }
}
