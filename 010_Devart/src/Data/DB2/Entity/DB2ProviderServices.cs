/*
 * Maps types both ways between the Entity Framework model and DB2 store types for one server
 * version. Capability checks read that version by casting the base ConnectionParameters in
 * GetServerVersion. The manifest and store schema XML are loaded from embedded resource names
 * built from the version's product name. GetEdmType turns a store type into a model type by trying
 * the fixed-size types in GetSimpleEdmType, then the length-bearing ones in GetFacetEdmType.
 * CreateStoreTypeUsage goes the other way, using facets, server capabilities and provider
 * configuration, and GetStoreTypeName renders the chosen name as uppercase DDL text.
 */
namespace Devart.Data.DB2.Entity
{
	using System;
	using System.Data.Metadata.Edm;
	using System.Xml;
	using global::Devart.Common.Entity;
	using global::Devart.Data.DB2.Entity.Configuration;
	using PrimitiveTypeKind = System.Data.Metadata.Edm.PrimitiveTypeKind;

	internal partial class DB2ProviderServices : ProviderManifest
	{

		/// <summary>
		/// The version is handed to the base class together with a reader for the manifest resource
		/// named after that version's product.
		/// </summary>
		public DB2ProviderServices(Db2VersionInfo version)
			: base(version, GetManifestReader(version))
		{
		}

		private static XmlReader GetManifestReader(Db2VersionInfo version)
		{

			// Slashes are dropped so the product name can sit inside a resource name; "DB2 for
			// LUW" has none and gives "Devart.Data.DB2.Entity.ProviderManifest.DB2 for
			// LUW.ProviderManifest.xml".
			string ver = version.ProductName.Replace("/", string.Empty);

			return GetReader("Devart.Data.DB2.Entity.ProviderManifest." + ver + ".ProviderManifest.xml");
		}

		/// <summary>
		/// Returns an XmlReader to read the StoreSchemaDefinition file.
		/// </summary>
		protected override XmlReader GetStoreSchemaDefinitionReader(int schemaVersion)
		{

			// Unlike the mapping files, the schema definition file is chosen per product, using
			// the same slash-stripped product name as the manifest.
			string ver = GetServerVersion().ProductName.Replace("/", string.Empty);

			// Only schema versions 1 and 3 have resources; any other value, 2 included, throws.
			switch (schemaVersion)
			{
				case 1:
					return GetReader(NamespaceName + ".Entity.EdmWizard." + ver + @".StoreSchemaDefinition.ssdl");
				case 3:
					return GetReader(NamespaceName + ".Entity.EdmWizard." + ver + @".StoreSchemaDefinitionVersion3.ssdl");

				default:
					throw new InvalidOperationException(string.Format("Unexpected version '{0}' of StoreSchemaDefinition.", schemaVersion));
			}
		}

		/// <summary>
		/// Returns an XmlReader to read the StoreSchemaMapping file.
		/// </summary>
		protected override XmlReader GetStoreSchemaMappingReader(int schemaVersion)
		{
			// The mapping files are shared by all products and differ only by schema version.
			switch (schemaVersion)
			{
				case 1:
					return GetReader(NamespaceName + ".Entity.EdmWizard.StoreSchemaMapping.msl");
				case 3:
					return GetReader(NamespaceName + ".Entity.EdmWizard.StoreSchemaMappingVersion3.msl");

				default:
					throw new InvalidOperationException(string.Format("Unexpected version '{0}' of StoreSchemaMapping.", schemaVersion));
			}
		}

		/// <summary>
		/// Returns the equivalent CLR type for the type
		/// specified by <paramref name="storeType"/>.
		/// </summary>
		public override TypeUsage GetEdmType(TypeUsage storeType)
		{
			if (storeType == null)
			{
				throw new ArgumentNullException("storeType");
			}
			// Lowercasing lets a name such as "VARCHAR" match the lowercase cases in both helper
			// switches.
			string storeTypeName = storeType.EdmType.Name.ToLowerInvariant();
			PrimitiveType primitiveType;
			// A name missing from the lookup fails here, before either helper runs.
			if (!StoreTypeNameToEdmPrimitiveType.TryGetValue(storeTypeName, out primitiveType))
			{
				throw (ProviderManifest.TypeNotSupported(storeTypeName));
			}
			// A null from the first helper means the name was not one of its fixed-size types; a
			// null from both means the lookup knew the name but neither helper handles it, which
			// is also reported as unsupported.
			TypeUsage result = GetSimpleEdmType(storeTypeName, storeType, primitiveType);
			if (result == null)
				result = GetFacetEdmType(storeTypeName, storeType, primitiveType);
			if (result == null)
				throw ProviderManifest.TypeNotSupported(storeTypeName);
			return result;
		}

		/// <summary>
		/// Returns null rather than throwing for names it does not handle, so GetEdmType can try
		/// GetFacetEdmType next; types gated on a server capability throw when the version lacks
		/// it.
		/// </summary>
		private TypeUsage GetSimpleEdmType(string storeTypeName, TypeUsage storeType, PrimitiveType storePrimitiveType)
		{
			switch (storeTypeName)
			{
				case "integer":
				case "smallint":
				case "byte":
				case "sbyte":
				case "real":
				case "float":
				case "double":
					return TypeUsage.CreateDefaultTypeUsage(storePrimitiveType);
				case "bigint":
					// Db2ISeriesVersion and Db2LuwVersion both report HasSchemas as true, so
					// neither rejects bigint here.
					if (!GetServerVersion().HasSchemas)
						throw GetNotSupportedException(storeTypeName);
					return TypeUsage.CreateDefaultTypeUsage(storePrimitiveType);
				case "decimal":
				case "numeric":
					byte precision;
					byte scale;
					// Precision and scale are kept only when both facets are present; a precision
					// of 10 without a scale falls back to the default decimal usage.
					if (TypeUsageHelper.TryGetPrecision(storeType, out precision) &&
						TypeUsageHelper.TryGetScale(storeType, out scale))
						return TypeUsage.CreateDecimalTypeUsage(storePrimitiveType, precision, scale);
					return TypeUsage.CreateDecimalTypeUsage(storePrimitiveType);
				case "decfloat":
					// decfloat needs HasTempTables, which DB2 for LUW reports from 9.5 on, so a
					// 9.1 server throws here.
					if (!GetServerVersion().HasTempTables)
						throw GetNotSupportedException(storeTypeName);
					if (TypeUsageHelper.TryGetPrecision(storeType, out precision) &&
						TypeUsageHelper.TryGetScale(storeType, out scale))
						return TypeUsage.CreateDecimalTypeUsage(storePrimitiveType, precision, scale);
					return TypeUsage.CreateDecimalTypeUsage(storePrimitiveType);
				case "timestamp":
				case "date":
					// Both date and timestamp map to DateTime with no precision value.
					return TypeUsage.CreateDateTimeTypeUsage(storePrimitiveType, null);
				case "time":
					return TypeUsage.CreateTimeTypeUsage(storePrimitiveType, null);
				case "timestamp with time zone":
					// Db2ISeriesVersion and Db2LuwVersion both report HasMerge as false, so with
					// either of them this type throws.
					if (!GetServerVersion().HasMerge)
						throw GetNotSupportedException(storeTypeName);
					return TypeUsage.CreateDateTimeOffsetTypeUsage(storePrimitiveType, null);
				case "boolean":
				case "yes no char as boolean":
				case "guid":
					return TypeUsage.CreateDefaultTypeUsage(storePrimitiveType);
			}
			return null;
		}

		/// <summary>
		/// The first switch sets the model kind and the fixed-length and Unicode flags;
		/// maximumLength tells the second switch to build a usage without a length, either because
		/// the store type has no MaxLength value or because the name is a lengthless variant.
		/// </summary>
		private TypeUsage GetFacetEdmType(string storeTypeName, TypeUsage storeType, PrimitiveType storePrimitiveType)
		{
			// size is passed on only when TryGetMaxLength succeeded, so this 0 never reaches a
			// type usage as a length.
			int size = 0;
			bool fixedLength = false;
			bool unicode = false;
			bool maximumLength = false;

			PrimitiveTypeKind kind;

			switch (storeTypeName)
			{
				// char, graphic, char for bit data and binary are the only fixed-length names;
				// graphic, vargraphic, long vargraphic, dbclob and dbclob(max) are the only
				// Unicode ones.
				case "char":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					fixedLength = true;
					break;
				case "varchar":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "long varchar":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "clob":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "graphic":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					unicode = true;
					fixedLength = true;
					break;
				case "vargraphic":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					unicode = true;
					break;
				case "long vargraphic":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					unicode = true;
					break;
				case "dbclob":
					kind = PrimitiveTypeKind.String;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					unicode = true;
					break;
				// The (max) forms, xml, datalink, blob(max) and rowid never read a length, so they
				// always give a usage without one.
				case "dbclob(max)":
					kind = PrimitiveTypeKind.String;
					maximumLength = true;
					unicode = true;
					break;
				case "xml":
					kind = PrimitiveTypeKind.String;
					maximumLength = true;
					break;
				case "datalink":
					kind = PrimitiveTypeKind.String;
					maximumLength = true;
					break;
				case "char for bit data":
				case "binary":
					kind = PrimitiveTypeKind.Binary;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					fixedLength = true;
					break;
				case "varchar for bit data":
				case "varbinary":
					kind = PrimitiveTypeKind.Binary;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "long varchar for bit data":
					kind = PrimitiveTypeKind.Binary;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "blob":
					kind = PrimitiveTypeKind.Binary;
					if (!TypeUsageHelper.TryGetMaxLength(storeType, out size))
						maximumLength = true;
					break;
				case "blob(max)":
					kind = PrimitiveTypeKind.Binary;
					maximumLength = true;
					break;
				case "rowid":
					kind = PrimitiveTypeKind.Binary;
					maximumLength = true;
					break;
				// Names not listed return null, which GetEdmType turns into a TypeNotSupported
				// exception.
				default:
					return null;
			}

			// Every case above sets kind to Binary or String, so the throw after this switch is
			// reached only if a case sets some other kind.
			switch (kind)
			{
				case PrimitiveTypeKind.Binary:
					if (maximumLength)
						return TypeUsage.CreateBinaryTypeUsage(storePrimitiveType, fixedLength);
					return TypeUsage.CreateBinaryTypeUsage(storePrimitiveType, fixedLength, size);
				case PrimitiveTypeKind.String:
					if (maximumLength)
						return TypeUsage.CreateStringTypeUsage(storePrimitiveType, unicode, fixedLength);
					return TypeUsage.CreateStringTypeUsage(storePrimitiveType, unicode, fixedLength, size);
			}
			throw new InvalidOperationException();
		}

		internal override TypeUsage CreateStoreTypeUsage(TypeUsage typeUsage,
			PrimitiveTypeKind type, string typeName)
		{
			// Facets are read by name from the incoming model type, so the checks below see
			// whatever FixedLength, MaxLength, precision and scale the model declared.
			ReadOnlyMetadataCollection<Facet> typeFacets = typeUsage.Facets;
			switch (type)
			{
				case PrimitiveTypeKind.Binary:
					// A FixedLength facet with a null value counts as variable length.
					bool isFixedLength = typeFacets[FacetNames.FixedLength].Value != null &&
							(bool)typeFacets[FacetNames.FixedLength].Value;
					Facet maxLengthFacet = typeFacets[FacetNames.MaxLength];
					// A MaxLength that is either unbounded or has no value is treated as
					// unbounded.
					bool isUnbounded = maxLengthFacet.IsUnbounded || maxLengthFacet.Value == null;
					// int.MinValue marks "no length" and is never passed on as a length.
					int maxLength = isUnbounded ? int.MinValue : (int)maxLengthFacet.Value;
					// Variable-length binary becomes blob(max) or plain blob when unbounded,
					// varbinary or varchar for bit data up to MaxBatchSize bytes, and blob with
					// the length above that; on DB2 for iSeries, where MaxBatchSize is 32740 and
					// HasSequences is true, 100 gives varbinary(100) and 40000 gives blob(40000).
					if (!isFixedLength)
					{
						if (isUnbounded)
						{
							// blob(max) is used only when the configuration state allows max
							// sizes; otherwise plain blob is used without a length.
							if (ConfigurationState.CanSetMaxSize())
								return TypeUsage.CreateBinaryTypeUsage(
									(PrimitiveType)StoreTypeNameToStorePrimitiveType["blob(max)"], false);
							return TypeUsage.CreateBinaryTypeUsage(
								(PrimitiveType)StoreTypeNameToStorePrimitiveType["blob"], false);
						}
						if (maxLength <= GetServerVersion().MaxBatchSize)
						{
							if (GetServerVersion().HasSequences)
								return TypeUsage.CreateBinaryTypeUsage(
									(PrimitiveType)StoreTypeNameToStorePrimitiveType["varbinary"], false, maxLength);
							return TypeUsage.CreateBinaryTypeUsage(
								(PrimitiveType)StoreTypeNameToStorePrimitiveType["varchar for bit data"],
								false, maxLength);
						}
						return TypeUsage.CreateBinaryTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["blob"],
							false, maxLength);
					}
					// Fixed-length binary uses binary when HasSequences is set and char for bit
					// data otherwise, passing the length only when it is bounded.
					if (GetServerVersion().HasSequences)
						return isUnbounded
							? TypeUsage.CreateBinaryTypeUsage(
								(PrimitiveType)StoreTypeNameToStorePrimitiveType["binary"], true)
							: TypeUsage.CreateBinaryTypeUsage(
								(PrimitiveType)StoreTypeNameToStorePrimitiveType["binary"],
								true, maxLength);
					return isUnbounded
						? TypeUsage.CreateBinaryTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["char for bit data"], true)
						: TypeUsage.CreateBinaryTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["char for bit data"],
							true, maxLength);
				case PrimitiveTypeKind.Boolean:
					// Boolean maps to boolean unless the incoming type is already named "yes no
					// char as boolean", in which case that store type is kept.
					if (typeUsage.EdmType.Name == "yes no char as boolean")
						return TypeUsage.CreateDefaultTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType[
							"yes no char as boolean"]);
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType[
						"boolean"]);
				case PrimitiveTypeKind.SByte:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["sbyte"]);
				case PrimitiveTypeKind.Byte:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["byte"]);
				case PrimitiveTypeKind.DateTime:
					byte dateTimeStoreTypePrecision;
					// Without a precision facet, configuration decides: UseDateTimeAsDate gives 0
					// and thus date, otherwise 6 and timestamp(6); an explicit precision of 0 also
					// yields date.
					if (!TypeUsageHelper.TryGetPrecision(typeUsage, out dateTimeStoreTypePrecision))
						dateTimeStoreTypePrecision = (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseDateTimeAsDate ?
							(byte)0 : (byte)6);
					if (dateTimeStoreTypePrecision == 0)
						return TypeUsage.CreateDateTimeTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["date"], null);
					else
						return TypeUsage.CreateDateTimeTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["timestamp"], dateTimeStoreTypePrecision);
				case PrimitiveTypeKind.DateTimeOffset:
					// This is the same HasMerge gate as in GetSimpleEdmType, so DateTimeOffset is
					// refused on both version classes.
					if (!GetServerVersion().HasMerge)
						throw ProviderManifest.NotSupportedType(typeUsage, type);
					return TypeUsage.CreateDateTimeOffsetTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["timestamp with time zone"], null);
				case PrimitiveTypeKind.Time:
					return TypeUsage.CreateTimeTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["time"], null);
				case PrimitiveTypeKind.Decimal:
					byte decimalPrecision;
					// A missing precision defaults to 5 and a missing scale to 0, so an unfaceted
					// decimal becomes decimal(5,0).
					if (!TypeUsageHelper.TryGetPrecision(typeUsage, out decimalPrecision))
						decimalPrecision = 5;

					byte decimalScale;
					if (!TypeUsageHelper.TryGetScale(typeUsage, out decimalScale))
						decimalScale = 0;
					// Only a precision of exactly 34 becomes decfloat, and only if ServerType is
					// not Sequence and HasTempTables is set; DB2 for LUW 9.7 with precision 34
					// gets decfloat, while 9.1 gets decimal(34, scale).
					if (GetServerVersion().ServerType != Db2TargetKind.Sequence
						&& GetServerVersion().HasTempTables && decimalPrecision == 34)
						return TypeUsage.CreateDecimalTypeUsage(
							(PrimitiveType)StoreTypeNameToStorePrimitiveType["decfloat"], decimalPrecision, decimalScale);
					return TypeUsage.CreateDecimalTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["decimal"],
						decimalPrecision, decimalScale);
				case PrimitiveTypeKind.Double:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["double"]);
				case PrimitiveTypeKind.Single:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["real"]);
				case PrimitiveTypeKind.Guid:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["guid"]);
				case PrimitiveTypeKind.Int16:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["smallint"]);
				case PrimitiveTypeKind.Int32:
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["integer"]);
				case PrimitiveTypeKind.Int64:
					// Int64 requires HasSchemas, matching the bigint check in GetSimpleEdmType.
					if (!GetServerVersion().HasSchemas)
						throw ProviderManifest.NotSupportedType(typeUsage, type);
					return TypeUsage.CreateDefaultTypeUsage(
						(PrimitiveType)StoreTypeNameToStorePrimitiveType["bigint"]);
				case PrimitiveTypeKind.String:
					string primitiveName = null;
					// The store type name is passed on only when the model type comes from this
					// provider's namespace; otherwise it stays null and GetFacetTypeUsage chooses
					// from facets alone.
					if (typeUsage.EdmType.NamespaceName == NamespaceName)
						primitiveName = typeUsage.EdmType.Name;
					return GetFacetTypeUsage(typeUsage, typeFacets, primitiveName);
			}
			// Any primitive kind without a case above is refused here rather than given a default
			// store type.
			throw ProviderManifest.NotSupportedType(typeUsage, type);
		}

		internal PrimitiveType GetStorePrimitiveType(string typeName)
		{
			return StoreTypeNameToStorePrimitiveType[typeName];
		}

		public override string NamespaceName
		{
			// CreateStoreTypeUsage uses this name to recognize types from this provider, and the
			// schema resource names start with it.
			get { return "Devart.Data.DB2"; }
		}

		/// <summary>
		/// Allows a subclass to mutate the default store type name 
		/// which is chosen to represent a particular primitive type kind. 
		/// </summary>
		protected override string GetStoreTypeName(TypeUsage typeUsage, bool preferUnicode, string primitiveName)
		{
			// typeUsage must carry a primitive type or this cast throws; the base class's choice
			// of name is then overridden, mapped or uppercased.
			PrimitiveType primitiveType = (PrimitiveType)typeUsage.EdmType;
			PrimitiveTypeKind primitiveTypeKind = primitiveType.PrimitiveTypeKind;
			string storeTypeName = base.DetermineStoreTypeName(typeUsage, preferUnicode, primitiveName);
			// If someone explicit wants to create some special store throw own like
			// ([primitiveName] = "sbyte") or yes_no_char_as_boolean
			if (!string.IsNullOrEmpty(primitiveName))
			{
				// Only these two primitive names replace the base choice; any other primitive name
				// is ignored here.
				if (primitiveName == "sbyte" || primitiveName == "yes no char as boolean")
					storeTypeName = primitiveName;
			}
			switch (storeTypeName)
			{
				// boolean, byte and sbyte are all stored as SMALLINT.
				case "boolean":
				case "byte":
				case "sbyte":
					return "SMALLINT";
				case "smallint":
				case "integer":
				case "bigint":
					// When preferUnicode is set, integer types get an identity clause from
					// configuration, so integer with GeneratedAlwaysAsIdentity becomes "INTEGER
					// GENERATED ALWAYS AS IDENTITY"; when it is not set they break out and are
					// plainly uppercased below.
					if (preferUnicode)
					{
						NumericIdentityBehavior storeType =
							DB2EntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
						if (storeType == NumericIdentityBehavior.GeneratedAlwaysAsIdentity)
							return storeTypeName.ToUpperInvariant() + " GENERATED ALWAYS AS IDENTITY";
						if (storeType == NumericIdentityBehavior.GeneratedByDefaultAsIdentity)
							return storeTypeName.ToUpperInvariant() + " GENERATED BY DEFAULT AS IDENTITY";
						if (storeType == NumericIdentityBehavior.None)
							return storeTypeName.ToUpperInvariant();
						// A NumericIdentityBehavior other than the three handled values throws.
						throw new InvalidOperationException();
					}
					break;
				case "guid":
					// A guid is stored as 16 raw bytes, either BINARY(16) or CHAR(16) FOR BIT DATA
					// depending on HasSequences.
					if (GetServerVersion().HasSequences)
						 return "BINARY(16)";
					else
						return "CHAR(16) FOR BIT DATA";
				case "yes no char as boolean":
					return "CHAR(1)";
				case "dbclob(max)":
					// The (max) forms are written with an explicit size taken from MaxDbClobSize
					// or DefaultLobSize.
					return "DBCLOB(" + MaxDbClobSize.ToString() + ")";
				case "blob(max)":
					return "BLOB(" + DefaultLobSize.ToString() + ")";
				case "timestamp":
					// IsCaseSensitive selects TIMESTAMP(7); on DB2 for LUW that means 9.7 or
					// later.
					if (GetServerVersion().IsCaseSensitive)
						return "TIMESTAMP(7)";
					else
						return "TIMESTAMP";
			}
			// Binary names ending in a length are rebuilt with the length after the base name: for
			// "varchar for bit data(100)" the substring after the 20-character pattern, minus the
			// final ')', is "(100", giving "VARCHAR(100) FOR BIT DATA".
			if (primitiveTypeKind == PrimitiveTypeKind.Binary)
			{
				if (storeTypeName[storeTypeName.Length - 1] == ')')
				{
					string pattern = "char for bit data";
					string sourceStoreType = null;
					// The shorter "char for bit data" can be tested first because the other two
					// patterns begin with "varchar" or "long", never with "char".
					if (storeTypeName.StartsWith(pattern))
					{
						sourceStoreType = "char";
					}
					else
					{
						pattern = "varchar for bit data";
						if (storeTypeName.StartsWith(pattern))
							sourceStoreType = "varchar";
						else
						{
							pattern = "long varchar for bit data";
							if (storeTypeName.StartsWith(pattern))
								sourceStoreType = "long varchar";
						}
					}
					// Binary names matching none of the patterns, such as "binary(16)", fall
					// through to plain uppercasing.
					if (sourceStoreType != null)
						return sourceStoreType.ToUpperInvariant() + storeTypeName.Substring(
							pattern.Length, storeTypeName.Length - pattern.Length - 1) + ") FOR BIT DATA";
				}
			}
			return storeTypeName.ToUpperInvariant();
		}

		/// <summary>
		/// Turns a lowercase store type name into a numeric code; several names share one code, for
		/// example byte, sbyte and smallint all give 1, and the (max) forms reuse the codes of
		/// dbclob and blob.
		/// </summary>
		internal override int GetDb2TypeCode(string storeType)
		{
			switch (storeType)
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
				default:
					// Names not listed throw rather than getting a default code.
					throw new InvalidOperationException(string.Format("Unexpected store type '{0}'.", storeType));
			}
		}

		/// <summary>
		/// An explicit provider type name decides the string type; otherwise the fixed-length,
		/// Unicode and length facets, together with configuration, choose among graphic,
		/// vargraphic, dbclob, char, varchar, long varchar and clob.
		/// </summary>
		private TypeUsage GetFacetTypeUsage(TypeUsage typeUsage, ReadOnlyMetadataCollection<Facet> typeFacets, string typeName)
		{
			// size keeps DefaultLobSize when MaxLength is unbounded or unset, and the
			// UseNonLobStrings cap below may lower it.
			int size = DefaultLobSize;
			bool isMaximumLength = false;

			Facet maxLengthFacet = typeFacets[FacetNames.MaxLength];

			// if size of field is not specified we will use a max for each specific DB2 type 
			//  and we will set larger types for unbounded fields
			if (!maxLengthFacet.IsUnbounded && maxLengthFacet.Value != null)
			{
				size = (int)maxLengthFacet.Value;
			}
			else
			{
				isMaximumLength = true;
			}

			DB2EntityDbType dbType = DB2EntityDbType.Default;

			// Names not listed, null included, leave dbType at Default so the facets decide.
			switch (typeName)
			{
				case "vargraphic":
					dbType = DB2EntityDbType.VarGraphic;
					break;
				case "varchar":
					dbType = DB2EntityDbType.VarChar;
					break;
				case "dbclob":
				case "dbclob(max)":
					dbType = DB2EntityDbType.DbClob;
					break;
				case "clob":
					dbType = DB2EntityDbType.Clob;
					break;
				case "graphic":
					dbType = DB2EntityDbType.Graphic;
					break;
				case "char":
					dbType = DB2EntityDbType.Char;
					break;
				case "long vargraphic":
					dbType = DB2EntityDbType.LongVarGraphic;
					break;
				case "long varchar":
					dbType = DB2EntityDbType.LongVarChar;
					break;
			}

			if (dbType == DB2EntityDbType.Default)
			{
				bool fixedLength = false;
				fixedLength = typeFacets[FacetNames.FixedLength].Value != null &&
					(bool)typeFacets[FacetNames.FixedLength].Value;
				bool unicode = true;
				// UseNonUnicodeStrings overrides the facet; without it, a Unicode facet with no
				// value counts as Unicode.
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
					unicode = false;
				else
				unicode = (typeFacets[FacetNames.Unicode].Value == null ||
					(bool)typeFacets[FacetNames.Unicode].Value);
				// With UseNonLobStrings, size is capped at MaxSqlLength, so 50000 becomes 32672 on
				// DB2 for LUW; isMaximumLength is left unchanged, so an unbounded string still
				// ends up as a LOB type.
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings &&
					size > GetServerVersion().MaxSqlLength)
					size = GetServerVersion().MaxSqlLength;
				if (unicode)
				{
					// Unicode strings become graphic when fixed, and otherwise become vargraphic
					// only when bounded and within MaxSqlLength, with dbclob for everything else.
					if (fixedLength)
						dbType = DB2EntityDbType.Graphic;
					else
						if (!isMaximumLength && size <= GetServerVersion().MaxSqlLength)
							dbType = DB2EntityDbType.VarGraphic;
						else
							dbType = DB2EntityDbType.DbClob;
				}
				else
				{
					if (fixedLength)
						dbType = DB2EntityDbType.Char;
					else
					{
						// Bounded non-Unicode strings become varchar up to MaxSqlLength, long
						// varchar up to MaxLiteralLength, and clob beyond that; on DB2 for LUW a
						// length of 32680 exceeds 32672 but is within 32700, so it becomes long
						// varchar.
						if (!isMaximumLength && size <= GetServerVersion().MaxSqlLength)
							dbType = DB2EntityDbType.VarChar;
						else
							if (!isMaximumLength && size <= GetServerVersion().MaxLiteralLength)
								dbType = DB2EntityDbType.LongVarChar;
							else
								dbType = DB2EntityDbType.Clob;
					}
				}
			}

			// Lengthless store types, which are long varchar, long vargraphic and unbounded LOBs,
			// get a null size; the last argument is the chosen enum value as an int.
			switch (dbType)
			{
				case DB2EntityDbType.VarGraphic:
					return CreateTypeUsage("vargraphic", true, false, size, (int)dbType);
				case DB2EntityDbType.VarChar:
					return CreateTypeUsage("varchar", false, false, size, (int)dbType);
				case DB2EntityDbType.DbClob:
					if (isMaximumLength)
					{
						// As with blob(max) for binary, dbclob(max) is used only when the
						// configuration state allows max sizes.
						if (ConfigurationState.CanSetMaxSize())
							return CreateTypeUsage("dbclob(max)", true, false, null, (int)dbType);
						return CreateTypeUsage("dbclob", true, false, null, (int)dbType);
					}
					return CreateTypeUsage("dbclob", true, false, size, (int)dbType);
				case DB2EntityDbType.Clob:
					if (isMaximumLength)
						return CreateTypeUsage("clob", false, false, null, (int)dbType);
					return CreateTypeUsage("clob", false, false, size, (int)dbType);
				case DB2EntityDbType.Graphic:
					return CreateTypeUsage("graphic", true, true, size, (int)dbType);
				case DB2EntityDbType.Char:
					return CreateTypeUsage("char", false, true, size, (int)dbType);
				case DB2EntityDbType.LongVarGraphic:
					return CreateTypeUsage("long vargraphic", true, false, null, (int)dbType);
				case DB2EntityDbType.LongVarChar:
					return CreateTypeUsage("long varchar", false, false, null, (int)dbType);
			}
			throw new InvalidOperationException();
		}

		internal override int GetVersionCode()
		{
			return 13;
		}

		private NotSupportedException GetNotSupportedException(string typeName)
		{
			return new NotSupportedException(String.Format("The underlying database does not support the type '{0}'.", typeName));
		}

		internal Db2VersionInfo GetServerVersion()
		{
			// Every capability check in this class reads the version through this cast, so
			// ConnectionParameters must hold a Db2VersionInfo or the cast throws.
			return (Db2VersionInfo)base.ConnectionParameters;
		}
	}
}
