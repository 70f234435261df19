/*
 * An Entity Framework Core relational type mapping base that carries two values beside the store
 * type: a primitive kind and an integer database-specific type. The kind decides how
 * GenerateNonNullSqlLiteral writes a constant as SQL text. The same two values are exposed through
 * IKindedValue, so mappings and expression nodes can be read the same way. Both Clone overrides
 * defer to abstract per-subclass methods, so each subclass produces its own copy type.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Data;
using Microsoft.EntityFrameworkCore.Query.Expressions;


namespace Devart.Common.Entity
{
  internal abstract class DevartTypeMapping : RelationalTypeMapping, IKindedValue
  {
    private int databaseSpecificType = 0;
    private PrimitiveTypeKind primitiveTypeKind = PrimitiveTypeKind.Default;

    protected abstract DevartTypeMapping CloneWithStoreType(string storeType, int? size);

    protected abstract DevartTypeMapping CloneWithConverter(ValueConverter converter);

    /// <summary>
    /// Passes no DbType, non-Unicode and no size to the base. The kind is derived from the CLR type
    /// through ClrTypeHelpers rather than passed in.
    /// </summary>
    protected DevartTypeMapping(string storeType, System.Type type, int databaseSpecificType)
      : base(storeType, type, new DbType?(), false, new int?())
    {
      this.PrimitiveTypeKind = ClrTypeHelpers.GetPrimitiveTypeKind(type);
      this.DatabaseSpecificType = databaseSpecificType;
    }

    /// <summary>
    /// The base parameters carry neither the kind nor the database-specific type, so a subclass
    /// clone must pass both from the source mapping to keep them.
    /// </summary>
    protected DevartTypeMapping(RelationalTypeMapping.RelationalTypeMappingParameters parameters, PrimitiveTypeKind primitiveTypeKind, int databaseSpecificType)
      : base(parameters)
    {
      this.PrimitiveTypeKind = primitiveTypeKind;
      this.DatabaseSpecificType = databaseSpecificType;
    }

    public override RelationalTypeMapping Clone(string storeType, int? size)
    {
      return (RelationalTypeMapping) this.CloneWithStoreType(storeType, size);
    }

    public override CoreTypeMapping Clone(ValueConverter converter)
    {
      return (CoreTypeMapping) this.CloneWithConverter(converter);
    }

    public int DatabaseSpecificType
    {
      get
      {
        return this.databaseSpecificType;
      }
      set
      {
        this.databaseSpecificType = value;
      }
    }

    public virtual PrimitiveTypeKind PrimitiveTypeKind
    {
      get
      {
        return this.primitiveTypeKind;
      }
      set
      {
        this.primitiveTypeKind = value;
      }
    }

    /// <summary>
    /// A constant written into SQL by its kind: text quoted with inner quotes doubled, booleans
    /// as 1 and 0, dates and times in their typed literal form, binary and GUID values as hex
    /// strings, numbers in invariant form.
    /// </summary>
    protected override string GenerateNonNullSqlLiteral(object value)
    {
      switch (this.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.String:
        case PrimitiveTypeKind.EnumAsString:
          // O'Brien becomes 'O''Brien'. An EnumAsString value is written through its ToString.
          return "'" + value.ToString().Replace("'", "''") + "'";
        case PrimitiveTypeKind.Boolean:
          // The value must be a boxed bool; any other type throws InvalidCastException on this
          // unboxing cast.
          return (bool)value ? "1" : "0";
        case PrimitiveTypeKind.DateTime:
          // The F specifiers drop trailing zero digits of the fraction, so half a second prints as
          // .5. TrimEnd removes a dot that is left with no digits after it.
          return "TIMESTAMP '" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", System.Globalization.CultureInfo.InvariantCulture).TrimEnd('.') + "'";
        case PrimitiveTypeKind.Time:
          return "TIME '" + ((TimeSpan)value).ToString("hh\\:mm\\:ss", System.Globalization.CultureInfo.InvariantCulture) + "'";
        case PrimitiveTypeKind.Guid:
          // Guid.ToByteArray stores the first three groups little-endian, so this hex text differs
          // in byte order from the Guid's usual string form.
          return "X'" + BitConverter.ToString(((Guid)value).ToByteArray()).Replace("-", string.Empty) + "'";
        case PrimitiveTypeKind.Binary:
          return "X'" + BitConverter.ToString((byte[])value).Replace("-", string.Empty) + "'";
        default:
          // The invariant culture keeps the decimal point, so 1.5 stays 1.5 even under a culture
          // that writes 1,5.
          return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    PrimitiveTypeKind IKindedValue.PrimitiveKind()
    {
      return this.PrimitiveTypeKind;
    }

    void IKindedValue.PrimitiveKind(PrimitiveTypeKind value)
    {
      this.PrimitiveTypeKind = value;
    }

    /// <summary>
    /// Through IKindedValue, Ordinal reads and DatabaseSpecificType2 writes the
    /// DatabaseSpecificType property, so both views share one field.
    /// </summary>
    int IKindedValue.Ordinal()
    {
      return this.DatabaseSpecificType;
    }

    void IKindedValue.DatabaseSpecificType2(int value)
    {
      this.DatabaseSpecificType = value;
    }
  }
}
