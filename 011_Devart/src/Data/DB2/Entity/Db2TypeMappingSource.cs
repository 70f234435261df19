/*
 * Maps CLR types and store type names to DB2 column types for the configured server kind, and
 * writes those types as migration DDL. LoadMappings registers default mappings according to the
 * server kind in the provider settings, and FindMapping looks store names up case-insensitively.
 * String and decimal properties get per-property mappings sized from model metadata and
 * configuration. BuildStoreTypeName turns the lower-case names used here into upper-case DDL text,
 * and GetStoreTypeCode gives each known name an integer code. Provider settings and
 * DB2EntityProviderConfig.Instance options are read each time a method needs them rather than
 * cached here.
 */
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using Devart.Data.DB2.Entity.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using System;

namespace Devart.Data.DB2.Entity
{
	internal partial class Db2TypeMappingSource : EntityTypeMappingSource
	{
		public Db2TypeMappingSource(TypeMappingSourceDependencies typeMappingSourceDependencies, RelationalTypeMappingSourceDependencies relationalTypeMappingSourceDependencies, ProviderOptionsSource relationalConnection)
			: base(typeMappingSourceDependencies, relationalTypeMappingSourceDependencies, relationalConnection.GetOptions())
		{
		}

		internal Db2ProviderSettings GetConfiguration()
		{
			// The cast throws InvalidCastException when the provider options are not
			// Db2ProviderSettings. Every server-limit and feature check in this class goes through
			// it.
			return (Db2ProviderSettings)this.GetProviderOptions();
		}

		protected override void LoadMappings()
		{
			Db2ServerKind serverKind = this.GetConfiguration().GetServerType();
			// Only LUW, iSeries and z/OS are accepted. Any other server kind registers nothing and
			// reaches the throw at the end of the method.
			if (serverKind == Db2ServerKind.Luw || serverKind == Db2ServerKind.ISeries || serverKind == Db2ServerKind.ZOS)
			{
				// Strings default to dbclob(max), and the ten names that follow are the other
				// store types registered for string.
				this.AddMapping(typeof(string), "dbclob(max)", new string[10]
				{
					"varchar",
					"char",
					"long varchar",
					"graphic",
					"vargraphic",
					"long vargraphic",
					"clob",
					"dbclob",
					"xml",
					"datalink"
				});
				this.AddMapping(typeof(int), "integer", Array.Empty<string>());
				this.AddMapping(typeof(long), "bigint", Array.Empty<string>());
				this.AddMapping(typeof(short), "smallint", Array.Empty<string>());
				// byte and sbyte are not written as such in DDL: BuildStoreTypeName turns both
				// into SMALLINT, and GetStoreTypeCode gives them the smallint code.
				this.AddMapping(typeof(byte), "byte", Array.Empty<string>());
				this.AddMapping(typeof(sbyte), "sbyte", Array.Empty<string>());
				this.AddMapping(typeof(decimal), "decimal", new string[2]
				{
					"numeric",
					"decfloat"
				});
				this.AddMapping(typeof(double), "float", new string[1]
				{
					"double"
				});
				this.AddMapping(typeof(float), "real", Array.Empty<string>());
				this.AddMapping(typeof(DateTime), "timestamp", new string[1]
				{
					"date"
				});
				this.AddMapping(typeof(TimeSpan), "time", Array.Empty<string>());
				// BuildStoreTypeName rewrites guid as BINARY(16) or CHAR(16) FOR BIT DATA, boolean
				// as SMALLINT, and the yes-no name as CHAR(1).
				this.AddMapping(typeof(Guid), "guid", Array.Empty<string>());
				this.AddMapping(typeof(bool), "boolean", new string[1]
				{
					"yes no char as boolean"
				});
				// Binary mappings depend on the server: LUW lists four byte[] names, while iSeries
				// and z/OS also accept binary, varbinary and rowid.
				if (serverKind == Db2ServerKind.Luw)
				{
					this.AddMapping(typeof(byte[]), "blob(max)", new string[4]
					{
						"char for bit data",
						"varchar for bit data",
						"long varchar for bit data",
						"blob"
					});
				}
				else if (serverKind == Db2ServerKind.ISeries)
				{
					this.AddMapping(typeof(byte[]), "blob(max)", new string[7]
					{
						"char for bit data",
						"varchar for bit data",
						"long varchar for bit data",
						"binary",
						"varbinary",
						"rowid",
						"blob"
					});
				}
				else if (serverKind == Db2ServerKind.ZOS)
				{
					// Only z/OS registers DateTimeOffset, so the other servers get no
					// DateTimeOffset mapping from this method.
					this.AddMapping(typeof(DateTimeOffset), "timestamp with time zone", Array.Empty<string>());
					this.AddMapping(typeof(byte[]), "blob(max)", new string[7]
					{
						"char for bit data",
						"varchar for bit data",
						"long varchar for bit data",
						"binary",
						"varbinary",
						"rowid",
						"blob"
					});
				}
				return;
			}
			throw new InvalidOperationException("Unexpected DB2ServerType value.");
		}

		/// <summary>
		/// Lower-cases the name before lookup, so "VARCHAR" and "varchar" find the same entry. The
		/// whole name is the key, with no parsing of a size suffix. An empty name or a name with no
		/// entry returns null, and a null name is rejected by the guard.
		/// </summary>
		public override RelationalTypeMapping FindMapping(string typeName)
		{
			Guard.ArgumentNotNull(typeName, "typeName");
			if (typeName.Length > 0)
			{
				typeName = typeName.ToLowerInvariant();
				if (this.storeTypeMappings.TryGetValue(typeName, out RelationalTypeMapping value))
				{
					// The cast throws InvalidCastException if a registered mapping is not a
					// Db2TypeMappingBase.
					return (Db2TypeMappingBase)value;
				}
			}
			return null;
		}

		protected override string GetColumnTypeName(IProperty property)
		{
			// Uses the column type configured on the property in the EF Core model as the store
			// type name.
			return property.GetColumnType();
		}

		protected override RelationalTypeMapping FindPropertyMapping(IProperty property, Type clrType, string storeTypeName)
		{
			// Strings honour a configured store type name and are sized from the property
			// metadata.
			if (clrType == typeof(string))
			{
				return this.GetStringMapping(property, storeTypeName);
			}
			// Both decimal and nullable decimal reach GetDecimalMapping. Every CLR type other than
			// string and decimal takes the base default lookup.
			if (clrType == typeof(decimal) || clrType == typeof(decimal?))
			{
				return this.GetDecimalMapping(property, storeTypeName);
			}
			return base.FindDefaultPropertyMapping(property, clrType, storeTypeName);
		}

		internal override string GetMigrationStoreType(ColumnMigrationInfo column, bool isIdentity, string storeType)
		{
			return this.ResolveStoreTypeName(column, isIdentity, storeType);
		}

		protected override Db2TypeMappingBase CreateMapping(string storeType, Type clrType, int databaseType)
		{
			return new Db2TypeMapping(storeType, clrType, databaseType);
		}

		public Db2TypeMapping GetPropertyMapping(IProperty property)
		{
			// The cast throws InvalidCastException if the resolved mapping is some other
			// RelationalTypeMapping.
			return (Db2TypeMapping)this.ResolvePropertyMapping(property);
		}

		public Db2TypeMapping GetTypeMapping(IParameterDescriptor descriptor)
		{
			return (Db2TypeMapping)(object)base.ResolveTypeMapping(descriptor);
		}

		/// <summary>
		/// Builds the DDL type text for a migration column. The base resolves the store name first.
		/// Fixed translations then cover booleans, byte types, identity integers, guid, LOB maxima
		/// and timestamps. Binary names with a length are rewritten, and any other name is
		/// upper-cased.
		/// </summary>
		protected override string BuildStoreTypeName(ColumnMigrationInfo column, bool isIdentity, string storeType)
		{
			PrimitiveTypeKind storeTypePrimitiveKind = column.GetPrimitiveKind();
			string storeTypeName = base.ResolveStoreTypeName(column, isIdentity, storeType);
			// An explicit sbyte or yes-no boolean name replaces the resolved one, so it reaches
			// its own case below. Example: storeType "sbyte" becomes SMALLINT.
			if (!string.IsNullOrEmpty(storeType) && (storeType == "sbyte" || storeType == "yes no char as boolean"))
			{
				storeTypeName = storeType;
			}
			switch (storeTypeName)
			{
			case "boolean":
			case "byte":
			case "sbyte":
				return "SMALLINT";
			case "smallint":
			case "integer":
			case "bigint":
				// Identity integers take their clause from the provider config. Example: "bigint"
				// with GeneratedAlwaysAsIdentity gives "BIGINT GENERATED ALWAYS AS IDENTITY". Any
				// behavior value other than the three handled ones throws
				// InvalidOperationException.
				if (isIdentity)
				{
					NumericIdentityBehavior numericIdentityBehavior = DB2EntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
					if (numericIdentityBehavior == NumericIdentityBehavior.GeneratedAlwaysAsIdentity)
					{
						return storeTypeName.ToUpperInvariant() + " GENERATED ALWAYS AS IDENTITY";
					}
					if (numericIdentityBehavior == NumericIdentityBehavior.GeneratedByDefaultAsIdentity)
					{
						return storeTypeName.ToUpperInvariant() + " GENERATED BY DEFAULT AS IDENTITY";
					}
					if (numericIdentityBehavior == NumericIdentityBehavior.None)
					{
						return storeTypeName.ToUpperInvariant();
					}
					throw new InvalidOperationException();
				}
				// A non-identity integer leaves the switch and is upper-cased at the end, so
				// "integer" becomes "INTEGER".
				break;
			case "guid":
				// A guid column is 16 bytes either way. Servers reported as supporting BINARY get
				// BINARY(16), and others get CHAR(16) FOR BIT DATA.
				if (this.GetConfiguration().SupportsBinaryType())
				{
					return "BINARY(16)";
				}
				return "CHAR(16) FOR BIT DATA";
			case "yes no char as boolean":
				return "CHAR(1)";
			case "dbclob(max)":
				// The two max forms are replaced by explicit lengths from MaxDbClobLength and
				// MaxLobLength, so neither name reaches the DDL as written.
				return "DBCLOB(" + MaxDbClobLength + ")";
			case "blob(max)":
				return "BLOB(" + MaxLobLength + ")";
			case "timestamp":
				// Precision 7 is written only when the configuration reports timestamp precision
				// support; otherwise the result is plain TIMESTAMP.
				if (this.GetConfiguration().SupportsTimestampPrecision())
				{
					return "TIMESTAMP(7)";
				}
				return "TIMESTAMP";
			}
			// For a binary column whose name ends in a length, such as "char for bit data(10)",
			// the length must move in front of FOR BIT DATA. The kind comes from the column, not
			// from the name.
			if (storeTypePrimitiveKind == PrimitiveTypeKind.Binary && storeTypeName[storeTypeName.Length - 1] == ')')
			{
				string str = "char for bit data";
				string typeBase = null;
				// Only one prefix can match: "varchar for bit data" does not start with "char for
				// bit data", and "long varchar for bit data" starts with neither shorter prefix.
				if (storeTypeName.StartsWith(str))
				{
					typeBase = "char";
				}
				else
				{
					str = "varchar for bit data";
					if (storeTypeName.StartsWith(str))
					{
						typeBase = "varchar";
					}
					else
					{
						str = "long varchar for bit data";
						if (storeTypeName.StartsWith(str))
						{
							typeBase = "long varchar";
						}
					}
				}
				if (typeBase != null)
				{
					// Trace: "char for bit data(10)" has 21 characters and the prefix has 17, so
					// Substring(17, 3) gives "(10" and the result is "CHAR(10) FOR BIT DATA".
					return typeBase.ToUpperInvariant() + storeTypeName.Substring(str.Length, storeTypeName.Length - str.Length - 1) + ") FOR BIT DATA";
				}
			}
			// Names with no special case, including binary names with no matching prefix, are only
			// upper-cased. Example: "vargraphic(200)" becomes "VARGRAPHIC(200)".
			return storeTypeName.ToUpperInvariant();
		}

		/// <summary>
		/// Returns an integer code for a bare store type name. The match is exact and
		/// case-sensitive with no size suffix, so "VARCHAR" or "varchar(10)" reaches the default
		/// case and throws InvalidOperationException.
		/// </summary>
		internal override int GetStoreTypeCode(string storeType)
		{
			int result;
			switch (storeType)
			{
			case "smallint":
				result = 1;
				break;
			case "integer":
				result = 2;
				break;
			case "bigint":
				result = 3;
				break;
			case "real":
				result = 4;
				break;
			case "float":
				result = 6;
				break;
			case "double":
				result = 5;
				break;
			case "decfloat":
				result = 28;
				break;
			case "decimal":
				result = 7;
				break;
			case "numeric":
				result = 8;
				break;
			case "char":
				result = 12;
				break;
			case "varchar":
				result = 13;
				break;
			case "long varchar":
				result = 14;
				break;
			case "clob":
				result = 21;
				break;
			case "graphic":
				result = 18;
				break;
			case "vargraphic":
				result = 19;
				break;
			case "long vargraphic":
				result = 20;
				break;
			case "dbclob":
				result = 23;
				break;
			case "xml":
				result = 26;
				break;
			// Synonyms share a code: binary with char for bit data, and below, varbinary with
			// varchar for bit data.
			case "binary":
			case "char for bit data":
				result = 15;
				break;
			case "varbinary":
			case "varchar for bit data":
				result = 16;
				break;
			case "long varchar for bit data":
				result = 17;
				break;
			case "blob":
				result = 22;
				break;
			case "timestamp":
				result = 11;
				break;
			case "date":
				result = 9;
				break;
			case "time":
				result = 10;
				break;
			case "timestamp with time zone":
				result = 32;
				break;
			case "datalink":
				result = 24;
				break;
			case "rowid":
				result = 25;
				break;
			// byte and sbyte share the smallint code, matching the SMALLINT DDL that
			// BuildStoreTypeName gives them.
			case "byte":
			case "sbyte":
				result = 1;
				break;
			case "guid":
				result = 42;
				break;
			case "boolean":
				result = 41;
				break;
			case "yes no char as boolean":
				result = 40;
				break;
			// The max forms share the codes of plain dbclob and blob.
			case "dbclob(max)":
				result = 23;
				break;
			case "blob(max)":
				result = 22;
				break;
			default:
				throw new InvalidOperationException($"Unexpected store type '{storeType}'.");
			}
			return result;
		}

		/// <summary>
		/// Chooses a string mapping in two steps, first the length and then the DB2 string type.
		/// The length comes from the property's max length. Keys, foreign keys and indexed
		/// properties without one get 450. Any other property is unbounded and keeps MaxLobLength
		/// as its working length.
		/// </summary>
		private Db2TypeMappingBase GetStringMapping(IProperty property, string storeType)
		{
			int length = MaxLobLength;
			bool isUnbounded = false;
			int? maxLength = property.GetMaxLength();
			if (maxLength.HasValue)
			{
				length = maxLength.Value;
			}
			else if (property.IsPrimaryKey() || property.IsForeignKey() || property.IsIndex())
			{
				length = 450;
			}
			else
			{
				isUnbounded = true;
			}
			Db2Type type = Db2Type.Unspecified;
			// Only the eight names below pick a type. Any other name, such as "xml" or
			// "varchar(100)", leaves the type unspecified, and the automatic choice below applies.
			if (storeType != null)
			{
				switch (storeType)
				{
				case "vargraphic":
					type = Db2Type.VarGraphic;
					break;
				case "varchar":
					type = Db2Type.VarChar;
					break;
				case "dbclob":
				case "dbclob(max)":
					type = Db2Type.DbClob;
					break;
				case "clob":
					type = Db2Type.Clob;
					break;
				case "graphic":
					type = Db2Type.Graphic;
					break;
				case "char":
					type = Db2Type.Char;
					break;
				case "long vargraphic":
					type = Db2Type.LongVarGraphic;
					break;
				case "long varchar":
					type = Db2Type.LongVarChar;
					break;
				}
			}
			// Worked cases with default options: max length 100 gives vargraphic with size 100,
			// and an unbounded property gives dbclob. With UseNonUnicodeStrings, a length above
			// the varchar limit but within the long varchar limit gives long varchar. A larger or
			// unbounded length gives clob.
			if (type == Db2Type.Unspecified)
			{
				bool isUnicode = true;
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
				{
					isUnicode = false;
				}
				// With UseNonLobStrings, a length above the varchar limit is cut to that limit. A
				// bounded property then fits varchar or vargraphic instead of a LOB.
				if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings && length > this.GetConfiguration().GetMaxVarcharLength())
				{
					length = this.GetConfiguration().GetMaxVarcharLength();
				}
				if (isUnicode)
				{
					if (!isUnbounded && length <= this.GetConfiguration().GetMaxVarcharLength())
					{
						type = Db2Type.VarGraphic;
					}
					else
					{
						type = Db2Type.DbClob;
					}
				}
				else if (!isUnbounded && length <= this.GetConfiguration().GetMaxVarcharLength())
				{
					type = Db2Type.VarChar;
				}
				else if (!isUnbounded && length <= this.GetConfiguration().GetMaxLongVarcharLength())
				{
					type = Db2Type.LongVarChar;
				}
				else
				{
					type = Db2Type.Clob;
				}
			}
			switch (type)
			{
			case Db2Type.VarGraphic:
				return this.CreateStringMapping("vargraphic", true, false, length, (int)type);
			case Db2Type.VarChar:
				return this.CreateStringMapping("varchar", false, false, length, (int)type);
			case Db2Type.DbClob:
				// Unbounded dbclob gets no size. When LobOptions enables max lengths, its name is
				// dbclob(max), which BuildStoreTypeName later expands with MaxDbClobLength.
				if (isUnbounded)
				{
					if (LobOptions.IsMaxLengthEnabled())
					{
						return this.CreateStringMapping("dbclob(max)", true, false, default(int?), (int)type);
					}
					return this.CreateStringMapping("dbclob", true, false, default(int?), (int)type);
				}
				return this.CreateStringMapping("dbclob", true, false, length, (int)type);
			case Db2Type.Clob:
				if (isUnbounded)
				{
					return this.CreateStringMapping("clob", false, false, default(int?), (int)type);
				}
				return this.CreateStringMapping("clob", false, false, length, (int)type);
			case Db2Type.Graphic:
				// Only graphic and char set the second flag. The long types below get no size
				// whatever length was computed.
				return this.CreateStringMapping("graphic", true, true, length, (int)type);
			case Db2Type.Char:
				return this.CreateStringMapping("char", false, true, length, (int)type);
			case Db2Type.LongVarGraphic:
				return this.CreateStringMapping("long vargraphic", true, false, default(int?), (int)type);
			case Db2Type.LongVarChar:
				return this.CreateStringMapping("long varchar", false, false, default(int?), (int)type);
			default:
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Builds a decimal mapping from the configured store name. Every path passes the same
		/// final argument.
		/// </summary>
		private Db2TypeMappingBase GetDecimalMapping(IProperty property, string storeType)
		{
			byte precision = 0;
			byte scale = 0;
			bool hasPrecision = false;
			// A name already carrying parentheses, such as "decimal(18,2)", is passed on
			// unchanged, with no separate precision or scale.
			if (!string.IsNullOrEmpty(storeType) && storeType.Contains("("))
			{
				return this.CreateDecimalMapping(storeType, default(byte?), default(byte?), 7);
			}
			int? parsedPrecision;
			int? parsedScale;
			// Otherwise ParseStoreType splits the name, and an empty result defaults to "decimal".
			// A scale is kept only when a precision was parsed, and defaults to 0. With no
			// precision, neither value is passed.
			storeType = EntityTypeMappingSource.ParseStoreType(storeType, out parsedPrecision, out parsedScale);
			if (string.IsNullOrEmpty(storeType))
			{
				storeType = "decimal";
			}
			if (parsedPrecision.HasValue)
			{
				precision = (byte)parsedPrecision.Value;
				hasPrecision = true;
			}
			if (hasPrecision)
			{
				if (parsedScale.HasValue)
				{
					scale = (byte)parsedScale.Value;
				}
			}
			if (hasPrecision)
			{
				return this.CreateDecimalMapping(storeType, (byte?)precision, (byte?)scale, 7);
			}
			return this.CreateDecimalMapping(storeType, default(byte?), default(byte?), 7);
		}

		internal override int GetDefaultPrecision()
		{
			return 13;
		}
	}
}
