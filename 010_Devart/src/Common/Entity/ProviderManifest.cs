/*
 * Base of the provider manifests: reads the manifest XML through DbXmlEnabledProviderManifest, maps
 * model types to store types through the provider's CreateStoreTypeUsage, and answers EF's requests
 * for the store schema definition and mapping documents that the provider embeds as resources.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.IO;
using System.Text;
using System.Xml;

namespace Devart.Common.Entity
{
  internal abstract class ProviderManifest : DbXmlEnabledProviderManifest
  {
    /// <summary>
    /// Length written for unbounded LOB columns when no size is given.
    /// </summary>
    internal const int DefaultLobSize = 1048576;

    /// <summary>
    /// Largest DBCLOB length in double-byte characters.
    /// </summary>
    internal const int MaxDbClobSize = 1073741823;

    private readonly object connectionParameters;

    /// <summary>
    /// The connection parameters are kept as given; a provider casts them back to its own server
    /// description.
    /// </summary>
    protected ProviderManifest(object connectionParameters, XmlReader manifestReader)
      : base(manifestReader)
    {
      this.connectionParameters = connectionParameters;
    }

    protected object ConnectionParameters
    {
      get { return connectionParameters; }
    }

    /// <summary>
    /// Opens an embedded resource of this assembly by its full name; a missing resource throws.
    /// </summary>
    /// <summary>
    /// The server version the manifest was made for (its connection parameters).
    /// </summary>
    internal VersionInfo GetVersionInfo()
    {
      return (VersionInfo)ConnectionParameters;
    }

    protected static XmlReader GetReader(string resourceName)
    {
      Stream stream = typeof(ProviderManifest).Assembly.GetManifestResourceStream(resourceName);
      if (stream == null)
        throw new InvalidOperationException(string.Format("Resource '{0}' is not found.", resourceName));
      return XmlReader.Create(stream);
    }

    protected abstract XmlReader GetStoreSchemaDefinitionReader(int schemaVersion);

    protected abstract XmlReader GetStoreSchemaMappingReader(int schemaVersion);

    /// <summary>
    /// Answers the schema requests of EF; the conceptual schema is not supplied by the provider.
    /// </summary>
    protected override XmlReader GetDbInformation(string informationType)
    {
      switch (informationType)
      {
        case "StoreSchemaDefinition":
          return GetStoreSchemaDefinitionReader(1);
        case "StoreSchemaDefinitionVersion3":
          return GetStoreSchemaDefinitionReader(3);
        case "StoreSchemaMapping":
          return GetStoreSchemaMappingReader(1);
        case "StoreSchemaMappingVersion3":
          return GetStoreSchemaMappingReader(3);
      }
      throw new ProviderIncompatibleException(string.Format("The provider does not support the '{0}' information type.", informationType));
    }

    /// <summary>
    /// Maps a model primitive type usage to the store type usage chosen by the provider.
    /// </summary>
    public override TypeUsage GetStoreType(TypeUsage edmType)
    {
      if (edmType == null)
        throw new ArgumentNullException("edmType");
      PrimitiveType primitiveType = edmType.EdmType as PrimitiveType;
      if (primitiveType == null)
        throw new ArgumentException(string.Format("The underlying provider does not support the type '{0}'.", edmType));
      return CreateStoreTypeUsage(edmType, primitiveType.PrimitiveTypeKind, primitiveType.Name);
    }

    internal abstract TypeUsage CreateStoreTypeUsage(TypeUsage typeUsage, System.Data.Metadata.Edm.PrimitiveTypeKind type, string typeName);

    internal abstract int GetDb2TypeCode(string storeType);

    internal virtual int GetVersionCode()
    {
      return 0;
    }

    /// <summary>
    /// Column type text of a store type usage; a provider rewrites it into its own syntax.
    /// </summary>
    protected virtual string GetStoreTypeName(TypeUsage typeUsage, bool preferUnicode, string primitiveName)
    {
      return DetermineStoreTypeName(typeUsage, preferUnicode, primitiveName);
    }

    /// <summary>
    /// The store type name with its size facets, for example "varchar(100)" or "decimal(10,2)"; an
    /// explicit primitive name replaces the type's own name, and unbounded sizes add nothing.
    /// </summary>
    protected string DetermineStoreTypeName(TypeUsage typeUsage, bool preferUnicode, string primitiveName)
    {
      string name = string.IsNullOrEmpty(primitiveName) ? typeUsage.EdmType.Name : primitiveName;
      StringBuilder result = new StringBuilder(name);
      Facet facet;
      if (typeUsage.Facets.TryGetValue(FacetNames.MaxLength, false, out facet) && !facet.IsUnbounded && facet.Value != null
        && !name.EndsWith("(max)") && IsSizedType(name))
      {
        result.Append("(").Append(facet.Value).Append(")");
      }
      else
      {
        byte precision;
        byte scale;
        if (TypeUsageHelper.TryGetPrecision(typeUsage, out precision) && (name == "decimal" || name == "numeric"))
        {
          result.Append("(").Append(precision);
          if (TypeUsageHelper.TryGetScale(typeUsage, out scale))
            result.Append(",").Append(scale);
          result.Append(")");
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// Store types whose length is written in parentheses; the long and XML forms take none.
    /// </summary>
    private static bool IsSizedType(string name)
    {
      return !name.StartsWith("long ") && name != "xml" && name != "datalink" && name != "rowid";
    }

    /// <summary>
    /// A store type usage with string or binary facets; a null size means an unbounded length.
    /// </summary>
    internal TypeUsage CreateTypeUsage(string storeTypeName, bool unicode, bool fixedLength, int? size, int dbType)
    {
      PrimitiveType primitiveType = StoreTypeNameToStorePrimitiveType[storeTypeName];
      if (primitiveType.PrimitiveTypeKind == System.Data.Metadata.Edm.PrimitiveTypeKind.Binary)
      {
        if (size == null)
          return TypeUsage.CreateBinaryTypeUsage(primitiveType, fixedLength);
        return TypeUsage.CreateBinaryTypeUsage(primitiveType, fixedLength, size.Value);
      }
      if (size == null)
        return TypeUsage.CreateStringTypeUsage(primitiveType, unicode, fixedLength);
      return TypeUsage.CreateStringTypeUsage(primitiveType, unicode, fixedLength, size.Value);
    }

    internal static NotSupportedException TypeNotSupported(string typeName)
    {
      return new NotSupportedException(string.Format("The underlying provider does not support the type '{0}'.", typeName));
    }

    internal static NotSupportedException NotSupportedType(TypeUsage typeUsage, System.Data.Metadata.Edm.PrimitiveTypeKind kind)
    {
      return new NotSupportedException(string.Format("There is no store type corresponding to the EDM type '{0}' of primitive type '{1}'.", typeUsage, kind));
    }
  }

  /// <summary>
  /// Reads facet values of a type usage; each method returns false when the facet is absent or has no
  /// value.
  /// </summary>
  internal static class TypeUsageHelper
  {
    internal static bool TryGetPrimitiveTypeKind(TypeUsage typeUsage, out System.Data.Metadata.Edm.PrimitiveTypeKind kind)
    {
      PrimitiveType primitiveType = typeUsage == null ? null : typeUsage.EdmType as PrimitiveType;
      if (primitiveType == null)
      {
        kind = default(System.Data.Metadata.Edm.PrimitiveTypeKind);
        return false;
      }
      kind = primitiveType.PrimitiveTypeKind;
      return true;
    }

    internal static bool TryGetPrecision(TypeUsage typeUsage, out byte precision)
    {
      precision = 0;
      Facet facet;
      if (!typeUsage.Facets.TryGetValue(FacetNames.Precision, false, out facet) || facet.IsUnbounded || facet.Value == null)
        return false;
      precision = (byte)facet.Value;
      return true;
    }

    internal static bool TryGetScale(TypeUsage typeUsage, out byte scale)
    {
      scale = 0;
      Facet facet;
      if (!typeUsage.Facets.TryGetValue(FacetNames.Scale, false, out facet) || facet.IsUnbounded || facet.Value == null)
        return false;
      scale = (byte)facet.Value;
      return true;
    }

    internal static bool TryGetMaxLength(TypeUsage typeUsage, out int maxLength)
    {
      maxLength = 0;
      Facet facet;
      if (!typeUsage.Facets.TryGetValue(FacetNames.MaxLength, false, out facet) || facet.IsUnbounded || facet.Value == null)
        return false;
      maxLength = (int)facet.Value;
      return true;
    }
  }
}
