/*
 * A fallback type mapping for any CLR type, with a store type name of "default_" plus the type's
 * name and size 0. Its With overrides return the same instance, so store type, parameters and
 * converters are never applied to it. Setting PrimitiveTypeKind can replace the CLR type it
 * reports.
 */
namespace Devart.Common.Entity
{
	using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
	using System;

	internal partial class DefaultTypeMapping : Db2TypeMappingBase
	{
		public DefaultTypeMapping(Type clrType) 
			: base("default_" + clrType.Name, clrType, 0)
		{
		}

		protected override Db2TypeMappingBase WithParameters(RelationalTypeMappingParameters parameters)
		{
			return this;
		}

		protected override Db2TypeMappingBase WithStoreType(string storeType, int? size)
		{
			return this;
		}

		protected override Db2TypeMappingBase WithValueConverter(ValueConverter converter)
		{
			return this;
		}

		public override PrimitiveTypeKind PrimitiveTypeKind
		{
			get
			{
				return base.PrimitiveTypeKind;
			}
			set
			{
				if (base.PrimitiveTypeKind != value)
				{
					switch (value)
					{
						// Enum and Dictionary change only the kind; the stored CLR type stays as
						// it was.
						case PrimitiveTypeKind.Enum:
							break;
						case PrimitiveTypeKind.Dictionary:
							break;
						default:
							var t = ColumnTypeKind.GetClrType(value);
							// Keeps the current type when its GetNonNullableType form already
							// equals the kind's type, so a nullable variant survives the change.
							if (_clrType == null || ColumnTypeKind.GetNonNullableType(_clrType) != t)
							{
								_clrType = t;
							}
							break;
					}
					base.PrimitiveTypeKind = value;
				}
			}
		}

		public override Type ClrType
		{
			get
			{
				// Falls back to the base type until the kind setter has stored one.
				return _clrType ?? base.ClrType;
			}
		}
	}
}
