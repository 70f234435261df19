/*
 * Maps .NET types to DB2 store types for an Entity Framework Core provider and builds the DDL text
 * for columns. RegisterMappings fills the store-type table according to the server dialect in
 * ProviderSettings, and GetStoreTypeMapping later searches that table by lower-cased name. For
 * properties, FindCustomPropertyMapping sends strings and decimals to GetStringMapping and
 * GetDecimalMapping, which pick a store type from length, key role and provider configuration;
 * other types go to the base mapper. BuildColumnType goes through BuildStoreTypeName, which
 * rewrites pseudo names such as "guid" or "dbclob(max)" into DB2 spelling, while GetDefaultLength
 * gives each store name a fixed integer.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Metadata;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using Devart.Data.DB2.Entity.Configuration;

namespace Devart.Data.DB2.Entity
{
	/// <summary>
	/// Provides methods for mapping .NET types to DB2 types and servicing other non-query metadata requests.
	/// </summary>
	internal partial class DB2TypeMapper : EntityTypeMapper2
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.Data.DB2.Entity.DB2TypeMapper"/> class.
		/// </summary>
		/// <param name="dependencies">The core service dependencies.</param>
		/// <param name="builderDependencies">The additional service dependencies.</param>
		public DB2TypeMapper(
			RelationalTypeMapperDependencies dependencies,
			ProviderOptions2 builderDependencies)
			: base(dependencies, builderDependencies.GetServerVersion())
		{
		}
		/// <summary>
		/// Initializes the primitive type storage mapping.
		/// </summary>
		protected override void RegisterMappings()
		{
			// Only the three ColumnSizeKind dialects are handled; any other value throws before
			// anything is registered.
			if (ProviderSettings.Dialect == ColumnSizeKind.Small || ProviderSettings.Dialect == ColumnSizeKind.Medium || ProviderSettings.Dialect == ColumnSizeKind.Large)
			{
				// Keep these names lower case: GetStoreTypeMapping lower-cases its argument before
				// the lookup, so an upper-case key could never match.
				RegisterTypeMapping(typeof(string), "dbclob(max)", "varchar", "char", "long varchar", "graphic", "vargraphic", "long vargraphic", "clob", "dbclob", "xml", "datalink");
				RegisterTypeMapping(typeof(int), "integer");
				RegisterTypeMapping(typeof(long), "bigint");
				RegisterTypeMapping(typeof(short), "smallint");
				RegisterTypeMapping(typeof(byte), "byte");
				RegisterTypeMapping(typeof(sbyte), "sbyte");
				RegisterTypeMapping(typeof(decimal), "decimal", "numeric", "decfloat");
				RegisterTypeMapping(typeof(double), "float", "double");
				RegisterTypeMapping(typeof(float), "real");
				RegisterTypeMapping(typeof(DateTime), "timestamp", "date");
				RegisterTypeMapping(typeof(TimeSpan), "time");
				RegisterTypeMapping(typeof(Guid), "guid");
				RegisterTypeMapping(typeof(bool), "boolean", "yes no char as boolean");
				// Only byte[] and DateTimeOffset depend on the dialect: Small omits binary,
				// varbinary and rowid, and only Large maps DateTimeOffset to "timestamp with time
				// zone".
				if (ProviderSettings.Dialect == ColumnSizeKind.Small)
				{
					RegisterTypeMapping(typeof(byte[]), "blob(max)", "char for bit data", "varchar for bit data", "long varchar for bit data", "blob");
				}
				else if (ProviderSettings.Dialect == ColumnSizeKind.Medium)
				{
					RegisterTypeMapping(typeof(byte[]), "blob(max)", "char for bit data", "varchar for bit data", "long varchar for bit data", "binary", "varbinary", "rowid", "blob");
				}
				else if (ProviderSettings.Dialect == ColumnSizeKind.Large)
				{
					RegisterTypeMapping(typeof(DateTimeOffset), "timestamp with time zone");
					RegisterTypeMapping(typeof(byte[]), "blob(max)", "char for bit data", "varchar for bit data", "long varchar for bit data", "binary", "varbinary", "rowid", "blob");
				}
			}
			else
				throw new InvalidOperationException("Unexpected DB2ServerType value.");
		}
		/// <summary>
		/// Returns metadata for the specified store type.
		/// </summary>
		/// <param name="typeName">The name of the type.</param>
		/// <returns>Type metadata.</returns>
		public override DevartTypeMapping GetStoreTypeMapping(string typeName)
		{
			// Only a null name throws; an empty name skips the lookup and returns null, as does a
			// name with no registered mapping.
			ArgumentValidator.ThrowIfNull(typeName, "typeName");
			if (typeName.Length > 0)
			{
				// The lookup ignores case, so "VARCHAR" finds the "varchar" entry.
				typeName = typeName.ToLowerInvariant();
				RelationalTypeMapping typeMapping;
				if (this.StoreTypeMappings.TryGetValue(typeName, out typeMapping))
					return (DevartTypeMapping)typeMapping;
			}
			return null;
		}
		/// <summary>
		/// Returns a column type of the specified property.
		/// </summary>
		/// <param name="property">Entity property.</param>
		/// <returns>A column type of the specified property.</returns>
		protected override string GetColumnType(IProperty property)
		{
			return property.DB2().ColumnType;
		}
		protected override RelationalTypeMapping FindCustomPropertyMapping(IProperty property, Type type, string storeTypeName)
		{
			// Strings pass null instead of storeTypeName, so GetStringMapping always chooses the
			// type from length and configuration; nullable decimals are matched along with
			// decimal.
			if (type == typeof(string))
				return this.GetStringMapping(property, null);
			if (type == typeof(decimal) || type == typeof(decimal?))
				return this.GetDecimalMapping(property, storeTypeName);
			return base.FindCustomPropertyMapping(property, type, storeTypeName);
		}
		internal override string BuildColumnType(ColumnSpec property, bool isPrimaryKey, string providerManifestToken)
		{
			return this.BuildStoreTypeName(property, isPrimaryKey, providerManifestToken);
		}

		/// <summary>
		/// Creates a new Db2TypeMapping instance.
		/// </summary>
		/// <param name="typeName">The store type name.</param>
		/// <param name="type">The CLR type.</param>
		/// <param name="size">The type code.</param>
		/// <returns>The created type mapping.</returns>
		protected override DevartTypeMapping CreateMapping(string typeName, Type type, int size)
		{
			return new Db2TypeMapping(typeName, type, size);
		}
		/// <summary>
		/// Returns metadata for the specified entity property.
		/// </summary>
		/// <param name="property">Entity property.</param>
		/// <returns>Store type metadata.</returns>
		public Db2TypeMapping GetMappingForProperty(IProperty property)
		{
			// The cast throws InvalidCastException if the base returns a mapping of another type;
			// a null result passes through.
			return (Db2TypeMapping)this.GetPropertyMapping(property);
		}
		/// <summary>
		/// Returns metadata for the specified column.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <returns>Store type metadata.</returns>
		public Db2TypeMapping GetMappingForColumn2(IKindedValue column)
		{
			return (Db2TypeMapping)base.GetMappingForColumn(column);
		}
		protected override string BuildStoreTypeName(ColumnSpec property, bool isPrimaryKey, string providerManifestToken)
		{
			PrimitiveTypeKind primitiveTypeKind = property.PrimitiveTypeKind;
			// The name is lower-cased so the switch below matches. The manifest tokens "sbyte" and
			// "yes no char as boolean" then replace it outright, because they are pseudo names
			// with their own cases.
			string typeName = base.BuildStoreTypeName(property, isPrimaryKey, providerManifestToken).ToLowerInvariant();
			if (!string.IsNullOrEmpty(providerManifestToken))
			{
				if (providerManifestToken == "sbyte" || providerManifestToken == "yes no char as boolean")
					typeName = providerManifestToken;
			}
			switch (typeName)
			{
				// Boolean and both byte kinds are stored as SMALLINT.
				case "boolean":
				case "byte":
				case "sbyte":
					return "SMALLINT";

				case "smallint":
				case "integer":
				case "bigint":
					{
						// Only primary-key integer columns get an identity clause, chosen by the
						// global NumericIdentityBehavior setting. For example, a bigint key with
						// GeneratedByDefaultAsIdentity yields "BIGINT GENERATED BY DEFAULT AS
						// IDENTITY". An unknown setting throws, and non-key integers break out to
						// the upper-casing at the end.
						if (isPrimaryKey)
						{
							NumericIdentityBehavior identityBehavior = DB2EntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
							switch (identityBehavior)
							{
								case NumericIdentityBehavior.GeneratedAlwaysAsIdentity:
									return typeName.ToUpperInvariant() + " GENERATED ALWAYS AS IDENTITY";
								case NumericIdentityBehavior.GeneratedByDefaultAsIdentity:
									return typeName.ToUpperInvariant() + " GENERATED BY DEFAULT AS IDENTITY";
								case NumericIdentityBehavior.None:
									return typeName.ToUpperInvariant();
								default: throw new InvalidOperationException();
							}
						}
						break;
					}
				case "guid":
					{
						// A guid takes 16 bytes; BINARY(16) is used only when SupportsIdentity is
						// set, otherwise the fixed bit-data char form.
						if (ProviderSettings.SupportsIdentity)
							return "BINARY(16)";
						return "CHAR(16) FOR BIT DATA";
					}
				case "yes no char as boolean":
					return "CHAR(1)";
				// The "(max)" pseudo names expand to the mapper's maximum string and blob length
				// values.
				case "dbclob(max)":
					return "DBCLOB(" + MaxDefaultStringLength.ToString() + ")";
				case "blob(max)":
					return "BLOB(" + MaxDefaultBlobLength.ToString() + ")";
				case "timestamp":
					{
						// Fractional precision 7 is written only when SupportsCast is set.
						if (ProviderSettings.SupportsCast)
							return "TIMESTAMP(7)";
						return "TIMESTAMP";
					}
			}
			// For binary types with an explicit size, the size moves in front of FOR BIT DATA.
			// Trace: "varchar for bit data(100)" has 25 characters and its 20-character prefix
			// matches, so Substring(20, 4) gives "(100" and the result is "VARCHAR(100) FOR BIT
			// DATA". Names without a matching prefix fall through to the upper-casing below.
			if (primitiveTypeKind == PrimitiveTypeKind.Binary && typeName[typeName.Length - 1] == ')')
			{
				string suffix = "char for bit data";
				string typeBegin = null;
				if (typeName.StartsWith(suffix))
				{
					typeBegin = "char";
				}
				else
				{
					suffix = "varchar for bit data";
					if (typeName.StartsWith(suffix))
						typeBegin = "varchar";
					else
					{
						suffix = "long varchar for bit data";
						if (typeName.StartsWith(suffix))
							typeBegin = "long varchar";
					}
				}
				if (typeBegin != null)
					return typeBegin.ToUpperInvariant() + typeName.Substring(suffix.Length, typeName.Length - suffix.Length - 1) + ") FOR BIT DATA";
			}
			return typeName.ToUpperInvariant();
		}

		/// <summary>
		/// Expects an already lower-cased name. Each pseudo name shares the value of its real type
		/// (dbclob(max) and dbclob both give 23, blob(max) and blob both 22), and unknown names
		/// throw instead of getting a default.
		/// </summary>
		internal override int GetDefaultLength(string typeName)
		{
			switch (typeName)
			{
				case "smallint":
					return 1;
				case "integer":
					return 2;
				case "bigint":
					return 3;
				case "real":
					return 4;
				case "float":
					return 6;
				case "double":
					return 5;
				case "decfloat":
					return 28;
				case "decimal":
					return 7;
				case "numeric":
					return 8;
				case "char":
					return 12;
				case "varchar":
					return 13;
				case "long varchar":
					return 14;
				case "clob":
					return 21;
				case "graphic":
					return 18;
				case "vargraphic":
					return 19;
				case "long vargraphic":
					return 20;
				case "dbclob":
					return 23;
				case "xml":
					return 26;
				case "binary":
				case "char for bit data":
					return 15;
				case "varbinary":
				case "varchar for bit data":
					return 16;
				case "long varchar for bit data":
					return 17;
				case "blob":
					return 22;
				case "timestamp":
					return 11;
				case "date":
					return 9;
				case "time":
					return 10;
				case "timestamp with time zone":
					return 32;
				case "datalink":
					return 24;
				case "rowid":
					return 25;
				// Edm
				case "byte":
				case "sbyte":
					return 1;
				case "guid":
					return 42;
				case "boolean":
					return 41;
				case "yes no char as boolean":
					return 40;
				case "dbclob(max)":
					return 23;
				case "blob(max)":
					return 22;
			}

			throw new InvalidOperationException(string.Format("Unexpected store type '{0}'.", typeName));
		}

		private DevartTypeMapping GetStringMapping(IProperty property, string storeTypeName)
		{
			// Strings without a max length that serve as a primary key, foreign key or index get a
			// bounded length of 450. All other unbounded strings are flagged isMaxLength, and
			// their length stays at MaxDefaultBlobLength.
			int length = MaxDefaultBlobLength;
			bool isMaxLength = false;
			int? maxLength = property.GetMaxLength();
			if (maxLength.HasValue)
				length = maxLength.Value;
			else if (property.IsPrimaryKey() || property.IsForeignKey() || property.IsIndex())
				length = 450;
			else
				isMaxLength = true;

			// Smallint marks "no store type chosen yet". A recognised explicit store name sets the
			// code directly, while null or unrecognised names keep the marker, and the
			// configuration branch below chooses instead.
			Db2TypeCode typeCode = Db2TypeCode.Smallint;
			if (storeTypeName != null)
			{
				switch (storeTypeName)
				{
					case "vargraphic":
						typeCode = Db2TypeCode.VarCharForBitData;
						break;
					case "varchar":
						typeCode = Db2TypeCode.Graphic;
						break;
					case "dbclob":
					case "dbclob(max)":
						typeCode = Db2TypeCode.VarBinary;
						break;
					case "clob":
						typeCode = Db2TypeCode.Blob;
						break;
					case "graphic":
						typeCode = Db2TypeCode.CharForBitData;
						break;
					case "char":
						typeCode = Db2TypeCode.Clob;
						break;
					case "long vargraphic":
						typeCode = Db2TypeCode.LongVarCharForBitData;
						break;
					case "long varchar":
						typeCode = Db2TypeCode.VarGraphic;
						break;
				}
			}

			DevartTypeMapping mapping;
			if (typeCode == Db2TypeCode.Smallint)
			{
				bool isFixedLength = false;
				bool isUnicode = true;
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
					isUnicode = false;
				// Clamping only affects strings with a known length; unbounded strings still reach
				// the LOB forms because isMaxLength stays true.
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings && length > ProviderSettings.MaxIdentifierLength)
					length = ProviderSettings.MaxIdentifierLength;
				// Example: with Unicode on and MaxLength 100 below MaxIdentifierLength, the result
				// is VarCharForBitData, that is "vargraphic" of length 100; with no max length it
				// is dbclob. Non-Unicode strings use varchar up to MaxIdentifierLength, long
				// varchar up to MaxTableNameLength, and clob beyond that.
				if (isUnicode)
				{
					if (isFixedLength)
						typeCode = Db2TypeCode.CharForBitData;
					else if (!isMaxLength && length <= ProviderSettings.MaxIdentifierLength)
						typeCode = Db2TypeCode.VarCharForBitData;
					else
						typeCode = Db2TypeCode.VarBinary;
				}
				else if (isFixedLength)
					typeCode = Db2TypeCode.Clob;
				else if (!isMaxLength && length <= ProviderSettings.MaxIdentifierLength)
					typeCode = Db2TypeCode.Graphic;
				else if (!isMaxLength && length <= ProviderSettings.MaxTableNameLength)
					typeCode = Db2TypeCode.VarGraphic;
				else
					typeCode = Db2TypeCode.Blob;
			}

			// Each code yields one store name. The first flag passed to CreateStringMapping is
			// true for the graphic and dbclob names and the second for the fixed char and graphic
			// names; the long forms and unbounded LOBs pass a null length.
			switch (typeCode)
			{
				case Db2TypeCode.VarCharForBitData:
					mapping = this.CreateStringMapping("vargraphic", true, false, length, (int)typeCode);
					break;
				case Db2TypeCode.Graphic:
					mapping = this.CreateStringMapping("varchar", false, false, length, (int)typeCode);
					break;
				case Db2TypeCode.VarBinary:
					if (isMaxLength)
					{
						// An unbounded Unicode string uses dbclob(max) only when the server
						// supports a max size, otherwise plain dbclob with no length.
						if (Db2ServerInfo.SupportsMaxSize())
							mapping = this.CreateStringMapping("dbclob(max)", true, false, null, (int)typeCode);
						else
							mapping = this.CreateStringMapping("dbclob", true, false, null, (int)typeCode);
					}
					else
						mapping = this.CreateStringMapping("dbclob", true, false, length, (int)typeCode);
					break;
				case Db2TypeCode.Blob:
					if (isMaxLength)
						mapping = this.CreateStringMapping("clob", false, false, null, (int)typeCode);
					else
						mapping = this.CreateStringMapping("clob", false, false, length, (int)typeCode);
					break;
				case Db2TypeCode.CharForBitData:
					mapping = this.CreateStringMapping("graphic", true, true, length, (int)typeCode);
					break;
				case Db2TypeCode.Clob:
					mapping = this.CreateStringMapping("char", false, true, length, (int)typeCode);
					break;
				case Db2TypeCode.LongVarCharForBitData:
					mapping = this.CreateStringMapping("long vargraphic", true, false, null, (int)typeCode);
					break;
				case Db2TypeCode.VarGraphic:
					mapping = this.CreateStringMapping("long varchar", false, false, null, (int)typeCode);
					break;
				default:
					throw new InvalidOperationException();
			}
			return mapping;
		}

		private DevartTypeMapping GetDecimalMapping(IProperty property, string storeTypeName)
		{
			byte precision = 0;
			byte scale = 0;
			bool hasPrecision = false;
			// A store name that already carries dimensions, such as "decimal(18,2)", is passed
			// through unchanged with null precision and scale.
			if (!string.IsNullOrEmpty(storeTypeName) && storeTypeName.Contains("("))
				return this.CreateDecimalMapping(storeTypeName, null, null, 7);

			int? defaultPrecision = null;
			int? defaultScale = null;
			int? typePrecision;
			int? typeScale;
			// Otherwise any dimensions are parsed off the name, and a missing name defaults to
			// "decimal".
			storeTypeName = EntityTypeMapper2.ParseTypeDimensions(storeTypeName, out typePrecision, out typeScale);
			if (string.IsNullOrEmpty(storeTypeName))
				storeTypeName = "decimal";

			if (typePrecision.HasValue)
			{
				precision = (byte)typePrecision.Value;
				hasPrecision = true;
			}
			else if (defaultPrecision.HasValue)
			{
				precision = (byte)defaultPrecision.Value;
				hasPrecision = true;
			}
			// Scale is read only when a precision is known, so a precision without a scale gives
			// scale 0; with no precision, both stay null in the mapping.
			if (hasPrecision)
			{
				if (typeScale.HasValue)
					scale = (byte)typeScale.Value;
				else if (defaultScale.HasValue)
					scale = (byte)defaultScale.Value;
			}
			if (hasPrecision)
				return this.CreateDecimalMapping(storeTypeName, precision, scale, 7);
			return this.CreateDecimalMapping(storeTypeName, null, null, 7);
		}

		internal override int DefaultLength()
		{
			// The same value GetDefaultLength returns for "varchar".
			return 13;
		}

		internal Db2VersionInfo ProviderSettings
		{
			// The base Storage object viewed as Db2VersionInfo; the cast throws
			// InvalidCastException if it holds another type.
			get { return (Db2VersionInfo)this.Storage; }
		}
	}
}
