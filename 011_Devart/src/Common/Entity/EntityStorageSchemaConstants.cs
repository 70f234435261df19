/*
 * Fixed names and defaults shared by the storage schema code: string keys for schema elements and
 * function parameters, per-type facet defaults, a table of Version values, and attribute names in
 * a custom extension namespace.
 */
using System;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Values are plain element and attribute names; EntityStoreTypeUri is the only one qualified by
  /// a namespace, with a colon before the local name.
  /// </summary>
  internal class StoreSchemaNames
  {
    internal const string SchemaName = "Schema";
    internal const string TableName = "Table";
    internal const string DefiningQueryName = "DefiningQuery";
    internal const string CommandTextAttributeName = "CommandTextAttribute";
    internal const string StoreFunctionNameAttributeName = "StoreFunctionNameAttribute";
    internal const string AggregateAttributeName = "AggregateAttribute";
    internal const string BuiltInAttributeName = "BuiltInAttribute";
    internal const string NiladicFunctionAttributeName = "NiladicFunctionAttribute";
    internal const string ParameterName = "Name";
    internal const string ParameterMode = "Mode";
    internal const string ParameterDefaultValue = "DefaultValue";
    internal const string ParameterType = "Type";
    internal const string EntityStoreTypeUri = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type";
  }

  internal class FacetDefaults
  {
    /// <summary>
    /// All three facets start at -1 rather than 0, so a zero set explicitly later stays
    /// distinguishable from the initial value.
    /// </summary>
    public FacetDefaults()
    {
      this.SetPrecision(-1);
      this.SetScale(-1);
      this.SetLength(-1);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public int GetPrecision()
    {
      return this.precision;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetPrecision(int value)
    {
      this.precision = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public int GetScale()
    {
      return this.scale;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetScale(int value)
    {
      this.scale = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public int GetLength()
    {
      return this.length;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetLength(int value)
    {
      this.length = value;
    }
    
    private int precision;
    private int scale;
    private int length;
  }

  internal static class ProviderVersions
  {
    static ProviderVersions()
    {
      ProviderVersions.FrameworkVersion1 = new Version(1, 0);
      ProviderVersions.Version4 = new Version(4, 0);
      // The build number is the third component: Version(4, 0, 0, 208) compares greater than
      // Version4, which is 4.0 with build and revision undefined.
      ProviderVersions.Version4Build208 = new Version(4, 0, 0, 208);
      ProviderVersions.Version42 = new Version(4, 2);
      ProviderVersions.Version45 = new Version(4, 5);
      ProviderVersions.Version6 = new Version(6, 0);
      ProviderVersions.Version7 = new Version(7, 0);
      ProviderVersions.Version256 = new Version(256, 0);
      ProviderVersions.FrameworkVersion4Update = new Version(4, 0, 30319, 17379);
      // Initialize must run after the fields above are set, because it reads Version7; calling it
      // earlier would leave the current and default versions null.
      ProviderVersions.Initialize();
    }
    
    private static void Initialize()
    {
      // Current and default versions both start as 7.0; nothing in this class changes them
      // afterwards, since they are private with getters only.
      ProviderVersions.currentVersion = ProviderVersions.Version7;
      ProviderVersions.defaultVersion = ProviderVersions.Version7;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    internal static Version GetCurrentVersion()
    {
      return ProviderVersions.currentVersion;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static Version GetDefaultVersion()
    {
      return ProviderVersions.defaultVersion;
    }
    
    /// <summary>
    /// Reassigning Version7 after type initialization does not change the current or default
    /// version, which keep the reference Initialize took.
    /// </summary>
    internal static Version FrameworkVersion1;
    internal static Version Version4;
    internal static Version Version4Build208;
    internal static Version Version42;
    internal static Version Version45;
    internal static Version Version6;
    internal static Version Version7;
    internal static Version Version256;
    private static Version FrameworkVersion4Update;
    private static Version currentVersion;
    private static Version defaultVersion;
  }

  internal class StorageSchemaExtensionNames
  {
    /// <summary>
    /// ExtensionNamespace ends with a colon, and each other constant is that prefix followed by a
    /// local name, written out in full; changing the namespace means editing every constant.
    /// </summary>
    internal const string ExtensionNamespace = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:";
    internal const string ResultSetParameterName = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ResultSetParameterName";
    internal const string IsConcealedFunction = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:IsConcealedFunction";
    internal const string ReturnType = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ReturnType";
    internal const string DefaultValue = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:DefaultValue";
  }
}
