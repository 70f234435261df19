/*
 * Maps between CLR types, store type names and DevartTypeMapping instances for a relational
 * provider. Derived classes fill two dictionaries in RegisterMappings, which the constructor
 * calls, using the Register helpers and their own CreateMapping. The base RelationalTypeMapper
 * reads those dictionaries through ClrTypeMap and StoreTypeMap. FindMapping resolves a property by
 * weighing its configured column type against a CLR-based mapping, and lookups by primitive kind
 * scan the store-name dictionary. Static ParseType helpers split strings such as "decimal(10,2)"
 * into name, size, scale and trailing suffix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Metadata.ValueGeneration;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Devart.Common.Entity.Migrations;

namespace Devart.Common.Entity
{
	internal abstract class EntityTypeMapper2 : RelationalTypeMapper
	{
		/// <summary>
		/// Storage and both dictionaries must exist before RegisterMappings runs, because the
		/// derived override writes into them. That override runs before any derived constructor
		/// body, so it cannot rely on fields those bodies set.
		/// </summary>
		public EntityTypeMapper2(RelationalTypeMapperDependencies dependencies, ProviderVersionBase storage)
			: base(dependencies)
		{
			ArgumentValidator.ThrowIfNull(storage, "storage");
			SetStorage(storage);
			ClrTypeMappings = new Dictionary<Type, RelationalTypeMapping>();
			// Store names are compared case-insensitively, so "VARCHAR" and "varchar" are one key
			// and registering both throws.
			StoreTypeMappings = new Dictionary<string, RelationalTypeMapping>(StringComparer.OrdinalIgnoreCase);

			RegisterMappings();
		}
	
		/// <summary>
		/// Registers one CLR type under a primary store name and any extra store names. Each name
		/// gets its own mapping built with that name's default length, but only the primary mapping
		/// is keyed by the CLR type. Dictionary.Add throws if the CLR type or any store name is
		/// already registered.
		/// </summary>
		protected void RegisterTypeMapping(Type type, string primaryType, params string[] alternateTypes)
		{
			RelationalTypeMapping mapping = CreateDefaultMapping(primaryType, type);

			ClrTypeMappings.Add(type, mapping);
			StoreTypeMappings.Add(primaryType, mapping);

			foreach (string alternateType in alternateTypes)
			{
				mapping = CreateDefaultMapping(alternateType, type);
				StoreTypeMappings.Add(alternateType, mapping);
			}
		}

		/// <summary>
		/// Lets several CLR types share one store name: every mapping is keyed by its own ClrType,
		/// while the store name resolves only to defaultMapping.
		/// </summary>
		protected void RegisterMultiClrMapping(string storeTypeName, RelationalTypeMapping defaultMapping, params RelationalTypeMapping[] alternateMappings)
		{
			ClrTypeMappings.Add(defaultMapping.ClrType, defaultMapping);

			foreach (RelationalTypeMapping mapping in alternateMappings)
			{
				ClrTypeMappings.Add(mapping.ClrType, mapping);
			}

			StoreTypeMappings.Add(storeTypeName, defaultMapping);
		}

		/// <summary>
		/// Points an extra CLR type at the mapping already registered under primaryType. That name
		/// must be registered first, or the indexer throws KeyNotFoundException.
		/// </summary>
		protected void RegisterNamedMapping(Type type, string primaryType)
		{
			RelationalTypeMapping mapping = StoreTypeMappings[primaryType];
			ClrTypeMappings.Add(type, mapping);
		}

		private RelationalTypeMapping CreateDefaultMapping(string typeName, Type storageType)
		{
			int size = GetDefaultLength(typeName);
			return CreateMapping(typeName, storageType, size);
		}

		#region RelationalTypeMapper overrides

		protected override IReadOnlyDictionary<Type, RelationalTypeMapping> ClrTypeMap()
		{
			return ClrTypeMappings;
		}

		protected override IReadOnlyDictionary<string, RelationalTypeMapping> StoreTypeMap()
		{
			return StoreTypeMappings;
		}

		public DevartTypeMapping GetPropertyMapping(IProperty property)
		{
			return (DevartTypeMapping)FindMapping(property);
		}

		/// <summary>
		/// Resolution order: the property's column type, or its principal's when the property has
		/// none. Next comes a CLR-based mapping from FindCustomPropertyMapping, which replaces the
		/// store mapping only in the two cases below. Last is a plain lookup by provider CLR type
		/// when nothing matched.
		/// </summary>
		public override RelationalTypeMapping FindMapping(IProperty property)
		{
			string storeTypeName = GetColumnType(property);

			if (storeTypeName == null)
			{
				IProperty mostDerivedProperty = property.FindPrincipal();
				if (mostDerivedProperty != null)
				{
					storeTypeName = GetColumnType(mostDerivedProperty);
				}
			}

			RelationalTypeMapping storeTypeMapping = null;
			if (storeTypeName != null)
			{
				storeTypeMapping = GetStoreTypeMapping(storeTypeName);
			}

			Type clrType = ResolveProviderClrType(property);
			RelationalTypeMapping clrTypeMapping = FindCustomPropertyMapping(property, clrType, storeTypeName);

			if (clrTypeMapping != null)
			{

				if (storeTypeMapping == null)
				{
					storeTypeMapping = clrTypeMapping;
				}
				else
				{
					// Example: a store mapping of "varchar" and a CLR mapping of "varchar(50)"
					// differ, and "varchar(50)" starts with "varchar", so the more specific CLR
					// mapping wins. Lower-casing makes this test ignore case.
					string clrTypeStoreName = clrTypeMapping.StoreType.ToLowerInvariant();
					string storeTypeStoreName = storeTypeMapping.StoreType.ToLowerInvariant();

					// Failing the prefix test, the CLR mapping still wins when the CLR types
					// differ and ShouldReplaceMapping agrees, which the base version never does.
					if (clrTypeStoreName != storeTypeStoreName && IsStoreTypePrefixMatch(clrTypeStoreName, storeTypeStoreName))
					{
						storeTypeMapping = clrTypeMapping;
					}
					else if (clrType != storeTypeMapping.ClrType && ShouldReplaceMapping(storeTypeMapping, clrTypeMapping))
					{
						storeTypeMapping = clrTypeMapping;
					}
				}
			}

			if (storeTypeMapping == null)
			{
				storeTypeMapping = GetMappingByType(clrType);
			}

			return storeTypeMapping;
		}

		/// <summary>
		/// Hook for the prefix rule in FindMapping; both arguments arrive already lower-cased.
		/// </summary>
		protected virtual bool IsStoreTypePrefixMatch(string typeName1, string typeName2)
		{
			return typeName1.StartsWith(typeName2);
		}

		/// <summary>
		/// Returning false keeps the store-type mapping even when the CLR types differ; overrides
		/// can decide otherwise.
		/// </summary>
		protected virtual bool ShouldReplaceMapping(RelationalTypeMapping mapping1, RelationalTypeMapping mapping2)
		{
			return false;
		}

		/// <summary>
		/// Resolves by provider CLR type alone, passing no store name to FindCustomPropertyMapping.
		/// </summary>
		protected override RelationalTypeMapping FindDefaultMapping(IProperty property)
		{
			Type providerClrType = ResolveProviderClrType(property);
			return FindCustomPropertyMapping(property, providerClrType, null);
		}

		#endregion

		/// <summary>
		/// The base version ignores clrType and storeTypeName and defers to the base class's custom
		/// lookup for the property.
		/// </summary>
		protected virtual RelationalTypeMapping FindCustomPropertyMapping(IProperty property, Type clrType, string storeTypeName)
		{
			return base.FindCustomMapping(property);
		}

		public DevartTypeMapping GetMappingByStoreType(string storeType) { return GetStoreTypeMapping(storeType); }

		public virtual DevartTypeMapping GetStoreTypeMapping(string typeName)
		{
			// The cast throws InvalidCastException if the base returns a mapping that is not a
			// DevartTypeMapping; a null result comes back as null.
			return (DevartTypeMapping)base.FindMapping(typeName);
		}

		protected virtual DevartTypeMapping GetMappingWithInfo(Type clrType, RelationalTypeMappingInfo? mappingInfo)
		{
			return GetMappingByType(clrType);
		}

		public DevartTypeMapping GetMappingByType(Type clrType)
		{
			return ResolveClrMapping(clrType);
		}

		public DevartTypeMapping ResolveClrMapping(Type clrType)
		{
			return (DevartTypeMapping)base.FindMapping(clrType);
		}

		public DevartTypeMapping GetMappingForColumn(IKindedValue expression)
		{
			return FindMappingByKind(expression, expression.PrimitiveKind(), expression.Ordinal());
		}

    public DevartTypeMapping GetMappingByKind(PrimitiveTypeKind primitiveTypeKind, int databaseSpecificType)
    {
			return FindMappingByKind(null, primitiveTypeKind, databaseSpecificType);
    }

		/// <summary>
		/// Scans every registered store mapping for the first one with the same kind and
		/// database-specific type. Dictionary enumeration order is not specified, so when two
		/// mappings match, the pick depends on that order. Cast requires every stored value to be a
		/// DevartTypeMapping. With no match, the lookup falls back to a CLR type.
		/// </summary>
		private DevartTypeMapping FindMappingByKind(IKindedValue expression, PrimitiveTypeKind primitiveTypeKind, int databaseSpecificType)
		{
			var mapping = StoreTypeMappings.Values
				.Cast<DevartTypeMapping>()
				.Where(t => t.PrimitiveTypeKind == primitiveTypeKind && t.DatabaseSpecificType == databaseSpecificType)
				.FirstOrDefault();

			if (mapping == null)
			{
				// GetMappingByKind passes a null expression, which is not an Expression, so the
				// CLR type comes from the primitive kind. Expression nodes supply their own Type
				// instead.
				Type clrType = (expression is Expression) ? ((Expression)expression).Type : ClrTypeHelpers.GetClrType(primitiveTypeKind);
				mapping = GetMappingByType(clrType);
			}

			return mapping;
		}

		private Type ResolveProviderClrType(IProperty p)
		{
			// Preference is the value converter's provider type, then the property's provider CLR
			// type, then its model CLR type. For example, an enum with a converter to int resolves
			// as int.
			Type converterType = ValueConverterExtensions.FindValueConverter(p)?.ProviderClrType;
			if (converterType == null)
			{
				converterType = p.GetProviderClrType() ?? p.ClrType;
			}

			return converterType;
		}

		/// <summary>
		/// Because this returns false by default, BuildStoreTypeName appends a length only for
		/// names a derived class allows.
		/// </summary>
		protected virtual bool AllowsLengthSuffix(string typeName)
		{
			return false;
		}

		/// <summary>
		/// Returns only the name before the first parenthesis, so "varchar(20)" gives "varchar";
		/// size, scale and suffix are discarded.
		/// </summary>
		protected static string ParseTypeName(string storeType)
		{
			string storeTypeName;
			int? precision, scale;
			return ParseTypeSpec(storeType, out storeTypeName, false, false, null, false, out precision, out scale);
		}

		/// <summary>
		/// Example: "varchar(20 char)" gives "varchar" with size 20, because a trailing "char" unit
		/// is removed before the number is parsed.
		/// </summary>
		protected static string ParseTypeSize(string storeType, out int? size)
		{
			int? scale;
			string storeTypeName;
			return ParseTypeSpec(storeType, out storeTypeName, false, false, null, true, out size, out scale);
		}

		/// <summary>
		/// Example: "decimal(10,2)" gives "decimal" with precision 10 and scale 2, while
		/// "decimal(10)" gives precision 10 and a null scale.
		/// </summary>
		protected static string ParseTypeDimensions(string storeType, out int? precision, out int? scale)
		{
			string storeTypeName;
			return ParseTypeSpec(storeType, out storeTypeName, true, false, null, true, out precision, out scale);
		}

		/// <summary>
		/// Splits a store type into the name before the first '(', an optional size and scale from
		/// the first parenthesised group, and the trimmed text after that group, returned through
		/// suffix. Input that is null, empty, or has no '(' after its first character comes back
		/// unchanged with every output null. When sizeAllowed is false, parsing goes on only for
		/// names in noSizeTypeNames, and then only suffix can be set.
		/// </summary>
		protected static string ParseTypeSpec(string storeType, out string suffix, bool scaleAllowed, bool usePaddingIfNoScaleSpecified, string[] noSizeTypeNames, bool sizeAllowed, out int? size, out int? scale)
		{
			string typeName = storeType;
			suffix = null;
			size = null;
			scale = null;
			if (string.IsNullOrEmpty(storeType))
			{
				return typeName;
			}

			int firstParen = storeType.IndexOf("(");
			if (firstParen <= 0)
			{
				return typeName;
			}

			typeName = storeType.Substring(0, firstParen).Trim();
			if (!sizeAllowed && (noSizeTypeNames == null || !noSizeTypeNames.Contains(typeName)))
			{
				return typeName;
			}

			// A '(' with no later ')' returns just the trimmed name.
			int lastParen = storeType.IndexOf(")", firstParen);
			if (lastParen <= firstParen)
			{
				return typeName;
			}

			int sizeEnd = storeType.Length - 1;
			if (sizeAllowed)
			{
				string sizeString = storeType.Substring(firstParen + 1, lastParen - firstParen - 1).Trim();
				if (scaleAllowed)
				{
					int commaIndex = sizeString.IndexOf(",");
					// The comma needs text on both sides. For example, "(10,)" falls through to
					// the single-number parse, which fails on "10," and leaves size null.
					if (commaIndex > 0 && commaIndex < sizeString.Length - 1)
					{
						string sizePart = sizeString.Substring(0, commaIndex).Trim();
						string scalePart = sizeString.Substring(commaIndex + 1).Trim();
						int scaleSize;
						if (int.TryParse(sizePart, out scaleSize))
						{
							size = scaleSize;
						}
						if (int.TryParse(scalePart, out scaleSize))
						{
							scale = scaleSize;
						}
					}
				}

				// Also reached when scale parsing is off or the size part did not parse; text such
				// as "(max)" leaves size null.
				if (!size.HasValue)
				{
					if (sizeString.EndsWith("char"))
					{ 
						sizeString = sizeString.Substring(0, sizeString.Length - "char".Length).Trim();
					}
					int sizeValue;
					if (int.TryParse(sizeString, out sizeValue))
					{
						size = sizeValue;
					}
				}
			}

			// With padding on and no scale yet, a second group supplies the scale. For example,
			// "interval day(2) to second(6)" gives size 2, scale 6 and suffix "to second", because
			// sizeEnd stops just before the second '('.
			if (usePaddingIfNoScaleSpecified && scale == null)
			{
				int nextOpenParen = storeType.IndexOf("(", lastParen);
				if (nextOpenParen > 0)
				{
					sizeEnd = nextOpenParen - 1;
					if (sizeAllowed)
					{
						int nextCloseParen = storeType.IndexOf(")", nextOpenParen);
						int scaleSize;
						if (nextCloseParen > nextOpenParen && int.TryParse(storeType.Substring(nextOpenParen + 1, nextCloseParen - nextOpenParen - 1).Trim(), out scaleSize))
						{
							scale = scaleSize;
						}
					}
				}
			}

			// With no second group, sizeEnd is the last index, so "timestamp(6) with time zone"
			// yields the suffix "with time zone".
			int suffixStart = lastParen + 1;
			if (suffixStart < sizeEnd)
			{
				suffix = storeType.Substring(suffixStart, sizeEnd - suffixStart + 1).Trim();
			}

			return typeName;
		}

		/// <summary>
		/// Uses defaultDatabaseTypeName when given, otherwise the column's own type. For string and
		/// binary kinds, it appends the max length when the name has no parentheses, the length is
		/// positive and AllowsLengthSuffix allows it, so "varchar" with 100 becomes "varchar(100)".
		/// A null column yields an empty string.
		/// </summary>
		protected virtual string BuildStoreTypeName(ColumnSpec typeColumn, bool preserveStoreTypeCase, string defaultDatabaseTypeName)
		{
			if (typeColumn == null)
			{
				return string.Empty;
			}

			string storeType = typeColumn.GetDbType();
			PrimitiveTypeKind kind = typeColumn.GetTypeKind();

			if (!string.IsNullOrEmpty(defaultDatabaseTypeName))
			{
				storeType = defaultDatabaseTypeName;
			}

			if (kind == PrimitiveTypeKind.Binary || kind == PrimitiveTypeKind.String)
			{
				if (!string.IsNullOrEmpty(storeType) && !storeType.Contains("("))
				{
					int? maxLength = typeColumn.GetMaxLength();
					if (maxLength.HasValue && maxLength.Value > 0 && AllowsLengthSuffix(storeType))
					{
						return storeType + "(" + maxLength.Value.ToString(CultureInfo.InvariantCulture) +")";
					}
				}
			}

			return storeType;
		}

		/// <summary>
		/// The size is formatted in invariant culture, so "nvarchar" with 50 becomes
		/// "nvarchar(50)"; a null size leaves the name bare.
		/// </summary>
		protected DevartTypeMapping CreateStringMapping(string typeName, bool unicode, bool fixedLength, int? size, int codepage)
		{
			if (size.HasValue)
			{
				typeName = typeName + "(" + size.Value.ToString(CultureInfo.InvariantCulture) + ")";
			}

			return CreateMapping(typeName, typeof(string), codepage);
		}

		protected virtual DevartTypeMapping CreateDateTimeMapping(string typeName, byte? precision, int databaseSpecificType)
		{
			return CreateMapping(typeName, typeof(DateTime), databaseSpecificType);
		}

		protected virtual DevartTypeMapping CreateDateTimeOffsetMapping(string typeName, byte? precision, int databaseSpecificType)
		{
			return CreateMapping(typeName, typeof(DateTimeOffset), databaseSpecificType);
		}

		protected DevartTypeMapping CreateBinaryMapping(string typeName, bool fixedLength, int? size, int codepage)
		{
			if (size.HasValue)
			{
				typeName = typeName + "(" + size.Value.ToString(CultureInfo.InvariantCulture) + ")";
			}

			return CreateMapping(typeName, typeof(byte[]), codepage);
		}

		/// <summary>
		/// Precision 10 and scale 2 give "decimal(10,2)", and precision alone gives "decimal(10)".
		/// A scale without a precision is dropped.
		/// </summary>
		protected DevartTypeMapping CreateDecimalMapping(string typeName, byte? precision, byte? scale, int databaseSpecificType)
		{
			if (precision.HasValue)
			{
				if (scale.HasValue)
				{
					typeName = typeName + "(" + precision.Value.ToString(CultureInfo.InvariantCulture) + "," + scale.Value.ToString(CultureInfo.InvariantCulture) + ")";
				}
				else
				{
					typeName = typeName + "(" + precision.Value.ToString(CultureInfo.InvariantCulture) + ")";
				}
			}

			return CreateMapping(typeName, typeof(decimal), databaseSpecificType);
		}

		internal virtual int DefaultLength()
		{
			return TypedExpression.DefaultSize;
		}

		internal virtual int GetDefaultLength(string storeType)
		{
			return TypedExpression.DefaultSize;
		}

		/// <summary>
		/// The base version always reports PrimitiveTypeKind.Default together with the plain
		/// default length for the name.
		/// </summary>
		internal virtual int GetDefaultLengthAndKind(string storeType, out PrimitiveTypeKind calculateSize)
		{
			calculateSize = PrimitiveTypeKind.Default;
			return GetDefaultLength(storeType);
		}

		protected static NotSupportedException CreateNotSupportedException(string typeName)
		{
			return new NotSupportedException(string.Format("The underlying provider does not support the type '{0}'.", typeName));
		}

		/// <summary>
		/// Set once in the constructor, after the null check, so it is non-null afterwards;
		/// StorageVersion reads ProviderName from it.
		/// </summary>
		internal ProviderVersionBase Storage
		{
			get { return this.storage; }
		}
		private void SetStorage(ProviderVersionBase value)
		{
			this.storage = value;
		}
		internal string StorageVersion()
		{
			return this.Storage.ProviderName;
		}
		private ProviderVersionBase storage;
		/// <summary>
		/// Implemented by derived classes; BuildStoreTypeName above holds the shared length-suffix
		/// logic they can call.
		/// </summary>
		internal abstract string BuildColumnType(ColumnSpec column, bool preserveStoreTypeCase, string defaultDatabaseTypeName);
		protected abstract void RegisterMappings();
		/// <summary>
		/// Registration passes GetDefaultLength's value as the size, while the Create helpers pass
		/// their own third argument.
		/// </summary>
		protected abstract DevartTypeMapping CreateMapping(string typeName, Type clrType, int size);
		/// <summary>
		/// Both dictionaries are created in the constructor, filled during RegisterMappings through
		/// the Register helpers, and returned by ClrTypeMap and StoreTypeMap.
		/// </summary>
		protected Dictionary<Type, RelationalTypeMapping> ClrTypeMappings;
		protected Dictionary<string, RelationalTypeMapping> StoreTypeMappings;
	}
}
