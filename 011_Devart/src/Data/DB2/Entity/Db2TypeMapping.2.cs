/*
 * EF Core relational type mapping for DB2 that stores the provider type as an integer code and
 * exposes it again as Db2Type. Each parameter it creates is bound to this mapping through a shared
 * helper, and ConfigureParameter is left empty. Its With overrides build new instances that keep
 * the current primitive kind and provider type code.
 */
namespace Devart.Data.DB2.Entity
{
	using global::Devart.Common;
	using global::Devart.Common.Entity;
	using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
	using System;
	using System.Data.Common;

	internal class Db2TypeMapping : Db2TypeMappingBase
	{
		public Db2TypeMapping(string storeType, Type clrType, Db2Type dbType) : this(storeType, clrType, (int)dbType)
		{
		}

		public Db2TypeMapping(string storeType, Type clrType, int dbType) : base(storeType, clrType, dbType)
		{
		}

		protected Db2TypeMapping(RelationalTypeMappingParameters parameters, PrimitiveTypeKind primitiveTypeKind, int dbType) : base(parameters, primitiveTypeKind, dbType)
		{
		}

		public override DbParameter CreateParameter(DbCommand command, string name, object value, bool? nullable = null)
		{
			// The cast needs the base to return a DbParameterBase; anything else throws
			// InvalidCastException.
			var result = (DbParameterBase)base.CreateParameter(command, name, value, nullable);
			ParameterHelper.Instance.Bind(result, this);
			return result;
		}

		protected override void ConfigureParameter(DbParameter parameter)
		{
		}

		protected override Db2TypeMappingBase WithStoreType(string storeType, int? size)
		{
			// The storeType and size arguments are not used; the copy keeps this mapping's store
			// type, CLR type and type code.
			return new Db2TypeMapping(StoreType, ClrType, DatabaseSpecificType);
		}

		protected override Db2TypeMappingBase WithValueConverter(ValueConverter converter)
		{
			// WithComposedConverter chains the new converter onto any existing one rather than
			// replacing it.
			return new Db2TypeMapping(Parameters.WithComposedConverter(converter), PrimitiveTypeKind, DatabaseSpecificType);
		}

		protected override Db2TypeMappingBase WithParameters(RelationalTypeMappingParameters parameters)
		{
			return new Db2TypeMapping(parameters, PrimitiveTypeKind, DatabaseSpecificType);
		}

		public Db2Type DatabaseType
		{
			get
			{
				return (Db2Type)DatabaseSpecificType;
			}
		}
	}
}
