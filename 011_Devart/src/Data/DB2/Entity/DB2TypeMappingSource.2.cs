/*
 * Builds the DB2 type mappings used by Entity Framework. It registers CLR-to-store-type mappings
 * that depend on the server flavour, looks up store type names after lowercasing them, and sends
 * string and decimal properties through dedicated sizing rules. It also renders store type names
 * as DDL text for migration columns. Server options come either from a connection through
 * ServerOptionsProvider or are passed in directly, and they drive server-specific choices such as
 * binary support, timestamp precision and varchar limits. GetStoreTypeCode turns each registered
 * store name into a numeric code.
 */
using System;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using Devart.Data.DB2.Entity.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
  internal partial class DB2TypeMappingSource : TypeMappingSourceBase
  {
    /// <summary>
    /// Reads server options from the connection's DbConnection through the default
    /// ServerOptionsProvider, then chains to the options constructor.
    /// </summary>
    public DB2TypeMappingSource(IRelationalConnection connection)
      : this(ServerOptionsProvider.Default.GetOptions(connection.DbConnection))
    {
    }

    public DB2TypeMappingSource(ServerOptions options)
      : base(options)
    {
    }

    /// <summary>
    /// The explicit cast relies on the base Options object being the ServerOptions handed to the
    /// base constructor.
    /// </summary>
    internal ServerOptions ProviderOptions => (ServerOptions)Options;

    internal override int DefaultTypeCode => 13;

    protected override void RegisterTypeMappings()
    {
      // Only Luw, ISeries and ZOs are accepted. Any other value throws before the first
      // AddTypeMapping call, so no partial set of mappings is registered.
      DB2ServerType serverType = ProviderOptions.ServerType;
      if (serverType != DB2ServerType.Luw && serverType != DB2ServerType.ISeries && serverType != DB2ServerType.ZOs)
        throw new InvalidOperationException("Unexpected DB2ServerType value.");

      // Each call pairs a CLR type with a default store type name, followed by an array of further
      // store type names registered for it. The first string default is dbclob(max), which
      // BuildStoreTypeName later expands to a concrete length.
      AddTypeMapping(typeof(string), "dbclob(max)", new string[] { "varchar", "char", "long varchar", "graphic", "vargraphic", "long vargraphic", "clob", "dbclob", "xml", "datalink" });
      AddTypeMapping(typeof(int), "integer", new string[0]);
      AddTypeMapping(typeof(long), "bigint", new string[0]);
      AddTypeMapping(typeof(short), "smallint", new string[0]);
      AddTypeMapping(typeof(byte), "byte", new string[0]);
      AddTypeMapping(typeof(sbyte), "sbyte", new string[0]);
      AddTypeMapping(typeof(decimal), "decimal", new string[] { "numeric", "decfloat" });
      AddTypeMapping(typeof(double), "float", new string[] { "double" });
      AddTypeMapping(typeof(float), "real", new string[0]);
      AddTypeMapping(typeof(DateTime), "timestamp", new string[] { "date" });
      AddTypeMapping(typeof(TimeSpan), "time", new string[0]);
      AddTypeMapping(typeof(Guid), "guid", new string[0]);
      AddTypeMapping(typeof(bool), "boolean", new string[] { "yes no char as boolean" });

      // Binary mappings differ by server. LUW lists only the bit-data and blob names, while
      // iSeries and z/OS also list binary, varbinary and rowid. Only z/OS maps DateTimeOffset, to
      // timestamp with time zone.
      if (serverType == DB2ServerType.Luw)
      {
        AddTypeMapping(typeof(byte[]), "blob(max)", new string[] { "char for bit data", "varchar for bit data", "long varchar for bit data", "blob" });
      }
      else
      {
        if (serverType == DB2ServerType.ZOs)
          AddTypeMapping(typeof(DateTimeOffset), "timestamp with time zone", new string[0]);
        AddTypeMapping(typeof(byte[]), "blob(max)", new string[] { "char for bit data", "varchar for bit data", "long varchar for bit data", "binary", "varbinary", "rowid", "blob" });
      }
    }

    public override StoreTypeMapping FindTypeMapping(string typeName)
    {
      // An empty name, or one with no entry, returns null. The name is lowercased with the
      // invariant culture first, so "VARCHAR" finds the same entry as "varchar", given that all
      // names registered above are lowercase. A stored mapping that is not a StoreTypeMapping
      // makes the cast throw.
      ArgumentValidator.NotNull(typeName, "typeName");
      if (typeName.Length > 0)
      {
        typeName = typeName.ToLowerInvariant();
        RelationalTypeMapping mapping;
        if (storeTypeMappings.TryGetValue(typeName, out mapping))
          return (StoreTypeMapping)mapping;
      }
      return null;
    }

    protected override string GetColumnType(IProperty property)
    {
      return property.DB2().ColumnType;
    }

    protected override RelationalTypeMapping GetPropertyTypeMapping(IProperty property, Type clrType, string storeType)
    {
      // Strings go through the length-based rules unless a known store type is set for the
      // property.
      if (clrType == typeof(string))
        return CreateStringMapping(property, storeType);
      // Both decimal and nullable decimal take the decimal path. The string check above needs no
      // nullable variant because string is a reference type.
      if (clrType == typeof(decimal) || clrType == typeof(decimal?))
        return CreateDecimalMapping(property, storeType);
      // Every other CLR type uses the inherited lookup by property, CLR type and store type.
      return base.FindTypeMapping(property, clrType, storeType);
    }

    internal override string GetMigrationStoreType(MigrationColumnDefinition column, bool isIdentity, string storeType)
    {
      return GetStoreTypeName(column, isIdentity, storeType);
    }

    protected override StoreTypeMapping CreateTypeMapping(string storeType, Type clrType, int typeCode)
    {
      return new DB2StoreTypeMapping(storeType, clrType, typeCode);
    }

    public DB2StoreTypeMapping GetColumnTypeMapping(IProperty property)
    {
      // The cast throws InvalidCastException if the mapping found for the property is not a
      // DB2StoreTypeMapping.
      return (DB2StoreTypeMapping)FindMapping(property);
    }

    public DB2StoreTypeMapping GetMappingFor(TypeDescriptor descriptor)
    {
      return (DB2StoreTypeMapping)base.FindTypeMapping(descriptor);
    }

    /// <summary>
    /// Turns a lowercase store type name into the uppercase DDL text written for a migration
    /// column, expanding DB2-specific forms where needed.
    /// </summary>
    protected override string BuildStoreTypeName(MigrationColumnDefinition column, bool isIdentity, string storeType)
    {
      PrimitiveTypeKind typeKind = column.TypeKind;
      string typeName = base.GetStoreTypeName(column, isIdentity, storeType);
      // An explicit store type of sbyte or the CHAR(1) boolean replaces the name the base picked.
      // This lets those two names reach their own cases in the switch below.
      if (!string.IsNullOrEmpty(storeType))
      {
        if (storeType == "sbyte" || storeType == "yes no char as boolean")
          typeName = storeType;
      }

      // Boolean, byte and sbyte all become SMALLINT. Integer types get an identity clause only
      // when isIdentity is set, chosen by the configured NumericIdentityBehavior; any other
      // behavior value throws.
      switch (typeName)
      {
        case "boolean":
        case "byte":
        case "sbyte":
          return "SMALLINT";
        case "smallint":
        case "integer":
        case "bigint":
          if (isIdentity)
          {
            NumericIdentityBehavior identityBehavior = DB2EntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
            if (identityBehavior == NumericIdentityBehavior.GeneratedAlwaysAsIdentity)
              return typeName.ToUpperInvariant() + " GENERATED ALWAYS AS IDENTITY";
            if (identityBehavior == NumericIdentityBehavior.GeneratedByDefaultAsIdentity)
              return typeName.ToUpperInvariant() + " GENERATED BY DEFAULT AS IDENTITY";
            if (identityBehavior == NumericIdentityBehavior.None)
              return typeName.ToUpperInvariant();
            throw new InvalidOperationException();
          }
          // Non-identity integers leave the switch and end up simply uppercased, so bigint becomes
          // BIGINT.
          break;
        // A GUID is stored as 16 raw bytes: BINARY(16) when the server supports a binary type,
        // otherwise CHAR(16) FOR BIT DATA.
        case "guid":
          if (ProviderOptions.SupportsBinaryType)
            return "BINARY(16)";
          return "CHAR(16) FOR BIT DATA";
        case "yes no char as boolean":
          return "CHAR(1)";
        // The (max) names expand to the concrete limits, giving DBCLOB(MaxDbClobLength) or
        // BLOB(MaxLobLength).
        case "dbclob(max)":
          return "DBCLOB(" + MaxDbClobLength.ToString() + ")";
        case "blob(max)":
          return "BLOB(" + MaxLobLength.ToString() + ")";
        // A timestamp gets precision 7 only when the server supports timestamp precision.
        case "timestamp":
          if (ProviderOptions.SupportsTimestampPrecision)
            return "TIMESTAMP(7)";
          return "TIMESTAMP";
      }

      // For a binary column whose name ends in ')', the length is moved in front of the FOR BIT
      // DATA suffix. For example, "varchar for bit data(100)" has length 25 and prefix length 20,
      // so Substring(20, 4) gives "(100". The result is "VARCHAR(100) FOR BIT DATA". The "char"
      // prefix test cannot match the varchar or long varchar names, because those begin with other
      // letters.
      if (typeKind == PrimitiveTypeKind.Binary && typeName[typeName.Length - 1] == ')')
      {
        string prefix = "char for bit data";
        string baseTypeName = null;
        if (typeName.StartsWith(prefix))
        {
          baseTypeName = "char";
        }
        else
        {
          prefix = "varchar for bit data";
          if (typeName.StartsWith(prefix))
          {
            baseTypeName = "varchar";
          }
          else
          {
            prefix = "long varchar for bit data";
            if (typeName.StartsWith(prefix))
              baseTypeName = "long varchar";
          }
        }

        // When none of the three prefixes matches, the name falls through to plain uppercasing.
        if (baseTypeName != null)
          return baseTypeName.ToUpperInvariant() + typeName.Substring(prefix.Length, typeName.Length - prefix.Length - 1) + ") FOR BIT DATA";
      }

      return typeName.ToUpperInvariant();
    }

    /// <summary>
    /// Maps each lowercase store type name to a numeric code. Several names share a code: binary
    /// and char for bit data both give 15, byte and sbyte share smallint's 1, and the (max) forms
    /// share the codes of dbclob and blob. Every name registered in RegisterTypeMappings has a case
    /// here. Matching is case-sensitive, so an uppercase or unknown name throws.
    /// </summary>
    internal override int GetStoreTypeCode(string storeType)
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
          throw new InvalidOperationException(string.Format("Unexpected store type '{0}'.", storeType));
      }
    }

    private StoreTypeMapping CreateStringMapping(IProperty property, string storeType)
    {
      // Size comes from MaxLength when it is set. Key, foreign key and index columns without one
      // get 450. Any other string column is marked unbounded, and its size stays at MaxLobLength.
      int size = MaxLobLength;
      bool unbounded = false;
      int? maxLength = property.GetMaxLength();
      if (maxLength.HasValue)
        size = maxLength.Value;
      else if (property.IsPrimaryKey() || property.IsForeignKey() || property.IsIndex())
        size = 450;
      else
        unbounded = true;

      DB2DataType dataType = DB2DataType.None;
      // A recognised explicit store type fixes the DB2 data type. Any other name, or null, leaves
      // None and falls to the automatic choice below.
      if (storeType != null)
      {
        switch (storeType)
        {
          case "vargraphic":
            dataType = DB2DataType.VarGraphic;
            break;
          case "varchar":
            dataType = DB2DataType.VarChar;
            break;
          case "dbclob":
          case "dbclob(max)":
            dataType = DB2DataType.DbClob;
            break;
          case "clob":
            dataType = DB2DataType.Clob;
            break;
          case "graphic":
            dataType = DB2DataType.Graphic;
            break;
          case "char":
            dataType = DB2DataType.Char;
            break;
          case "long vargraphic":
            dataType = DB2DataType.LongVarGraphic;
            break;
          case "long varchar":
            dataType = DB2DataType.LongVarChar;
            break;
        }
      }

      // The automatic choice is Unicode unless UseNonUnicodeStrings is set. UseNonLobStrings caps
      // the size at MaxVarCharLength but does not clear the unbounded flag, so an unbounded
      // property still becomes a LOB. For example, a Unicode property with MaxLength 200, where
      // MaxVarCharLength is at least 200, gives VarGraphic; the same property without MaxLength,
      // if it is not a key, gives DbClob.
      if (dataType == DB2DataType.None)
      {
        bool unicode = true;
        if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
          unicode = false;
        if (DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings && size > ProviderOptions.MaxVarCharLength)
          size = ProviderOptions.MaxVarCharLength;

        if (unicode)
        {
          if (!unbounded && size <= ProviderOptions.MaxVarCharLength)
            dataType = DB2DataType.VarGraphic;
          else
            dataType = DB2DataType.DbClob;
        }
        else if (!unbounded && size <= ProviderOptions.MaxVarCharLength)
          dataType = DB2DataType.VarChar;
        else if (!unbounded && size <= ProviderOptions.MaxLongVarCharLength)
          dataType = DB2DataType.LongVarChar;
        else
          dataType = DB2DataType.Clob;
      }

      // The data type picks the store name and the size passed on. Unbounded LOBs and both long
      // types pass no size. The first flag is set for the graphic and dbclob names, and the second
      // for the fixed-length char and graphic.
      switch (dataType)
      {
        case DB2DataType.VarGraphic:
          return CreateStringTypeMapping("vargraphic", true, false, size, (int)dataType);
        case DB2DataType.VarChar:
          return CreateStringTypeMapping("varchar", false, false, size, (int)dataType);
        case DB2DataType.DbClob:
          if (unbounded)
          {
            // An unbounded dbclob uses the dbclob(max) name only when ServerOptions.UseMaxLength()
            // returns true.
            if (ServerOptions.UseMaxLength())
              return CreateStringTypeMapping("dbclob(max)", true, false, null, (int)dataType);
            return CreateStringTypeMapping("dbclob", true, false, null, (int)dataType);
          }
          return CreateStringTypeMapping("dbclob", true, false, size, (int)dataType);
        case DB2DataType.Clob:
          if (unbounded)
            return CreateStringTypeMapping("clob", false, false, null, (int)dataType);
          return CreateStringTypeMapping("clob", false, false, size, (int)dataType);
        case DB2DataType.Graphic:
          return CreateStringTypeMapping("graphic", true, true, size, (int)dataType);
        case DB2DataType.Char:
          return CreateStringTypeMapping("char", false, true, size, (int)dataType);
        case DB2DataType.LongVarGraphic:
          return CreateStringTypeMapping("long vargraphic", true, false, null, (int)dataType);
        case DB2DataType.LongVarChar:
          return CreateStringTypeMapping("long varchar", false, false, null, (int)dataType);
        default:
          throw new InvalidOperationException();
      }
    }

    private StoreTypeMapping CreateDecimalMapping(IProperty property, string storeType)
    {
      // A store type that already contains '(' is passed through whole, with no separate precision
      // or scale.
      if (!string.IsNullOrEmpty(storeType) && storeType.Contains("("))
        return CreateDecimalTypeMapping(storeType, null, null, 7);

      int? precision, scale;
      // Otherwise the name is parsed for precision and scale, and an empty result defaults to
      // decimal. A precision given without a scale uses scale 0, and with no precision both are
      // left unset.
      storeType = ParseStoreTypeName(storeType, out precision, out scale);
      if (string.IsNullOrEmpty(storeType))
        storeType = "decimal";

      if (precision.HasValue)
      {
        byte scaleValue = scale.HasValue ? (byte)scale.Value : (byte)0;
        return CreateDecimalTypeMapping(storeType, (byte)precision.Value, scaleValue, 7);
      }

      return CreateDecimalTypeMapping(storeType, null, null, 7);
    }
  }
}
