/*
 * Maps one CLR type to a DB2 type code for EF Core. The code is stored as an int in
 * DatabaseSpecificType and exposed again as Db2TypeCode by PrimitiveKind. CreateParameter lets the
 * base class build the parameter, then has DB2ParameterBinder set its DB2 type from this mapping.
 * Clones keep the same type code.
 */
namespace Devart.Data.DB2.Entity
{
  using System;
  using System.Data.Common;
  using global::Devart.Common.Entity;
  using Microsoft.EntityFrameworkCore.Storage;

  internal class Db2TypeMapping : DevartTypeMapping
  {
    public Db2TypeMapping(string name, Type tClass, Db2TypeCode type) : this(name, tClass, (int)type)
    {
    }

    public Db2TypeMapping(string name, Type tClass, int type) : base(name, tClass, type)
    {
    }

    protected Db2TypeMapping(RelationalTypeMapping.RelationalTypeMappingParameters parameters,
      PrimitiveTypeKind elementaryType, int type) : base(parameters, elementaryType, type)
    {
    }

    public override DbParameter CreateParameter(DbCommand cmd, string name, object value, bool? nullable = null)
    {
      // The base parameter must be a DbParameterBase, or this cast throws InvalidCastException.
      global::Devart.Common.DbParameterBase parameter = (global::Devart.Common.DbParameterBase)base.CreateParameter(cmd, name, value, nullable);
      DB2ParameterBinder.Instance.SetParameterDbType(parameter, (IKindedValue)this);
      return parameter;
    }

    /// <summary>
    /// Intentionally empty: the parameter's type is set in CreateParameter instead.
    /// </summary>
    protected override void ConfigureParameter(DbParameter p)
    {
    }

    protected override DevartTypeMapping CloneWithStoreType(string storeType, int? size)
    {
      return new Db2TypeMapping(StoreType, this.ClrType, DatabaseSpecificType);
    }

    protected override DevartTypeMapping CloneWithConverter(Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter converter)
    {
      // Composes the new converter onto the existing one and keeps the primitive kind and DB2 type
      // code unchanged.
      return new Db2TypeMapping(Parameters.WithComposedConverter(converter), PrimitiveTypeKind,
        DatabaseSpecificType);
    }

    public Db2TypeCode PrimitiveKind
    {
      get { return (Db2TypeCode)DatabaseSpecificType; }
    }
  }
}
