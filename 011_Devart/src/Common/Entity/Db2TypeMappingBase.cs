/*
 * Base for DB2 relational type mappings that also serve as parameter descriptors, holding a
 * primitive type kind and a provider-specific type code. The first constructor derives the kind
 * from the CLR type, and the second takes it from the caller when rebuilding from mapping
 * parameters. Each EF Core Clone override forwards to the matching With method.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Data;

namespace Devart.Common.Entity
{
	internal abstract partial class Db2TypeMappingBase : RelationalTypeMapping, IParameterDescriptor
	{
		private PrimitiveTypeKind primitiveKind;

		public int DatabaseSpecificType
		{
			get;
			set;
		}

		/// <summary>
		/// The base receives no DbType, a non-Unicode flag and no size.
		/// </summary>
		protected Db2TypeMappingBase(string storeType, Type clrType, int databaseSpecificType) : base(storeType, clrType, (DbType?)null, false, (int?)null)
		{
			((IParameterDescriptor)this).SetPrimitiveKind(ColumnTypeKind.GetPrimitiveKind(clrType));
			this.DatabaseSpecificType = databaseSpecificType;
		}

		protected Db2TypeMappingBase(RelationalTypeMappingParameters parameters, PrimitiveTypeKind primitiveKind, int databaseSpecificType) : base(parameters)
		{
			((IParameterDescriptor)this).SetPrimitiveKind(primitiveKind);
			this.DatabaseSpecificType = databaseSpecificType;
		}

		public override RelationalTypeMapping Clone(string storeType, int? size)
		{
			return this.WithStoreType(storeType, size);
		}

		public override CoreTypeMapping Clone(ValueConverter converter)
		{
			return this.WithValueConverter(converter);
		}

		protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters)
		{
			return this.WithParameters(parameters);
		}

		/// <summary>
		/// The kind is implemented explicitly, so it is reachable only through an
		/// IParameterDescriptor reference, which is why the constructors cast this first.
		/// </summary>
		PrimitiveTypeKind IParameterDescriptor.GetPrimitiveKind()
		{
			return this.primitiveKind;
		}

		void IParameterDescriptor.SetPrimitiveKind(PrimitiveTypeKind value)
		{
			this.primitiveKind = value;
		}
	}
}
