/*
 * Holds one shared instance each of several provider settings objects, reachable from anywhere
 * through static getters. The static constructor creates all seven, then copies a
 * parameter-support value from Db2ServerInfo into the provider options. The setters are private
 * and only the static constructor calls them, so the instances are not replaced afterwards. Every
 * caller shares the returned objects, so a change made through one, such as a QueryOptions setter,
 * affects all later readers.
 */
namespace Devart.Common.Entity
{
  internal class ProviderRegistry
  {
    /// <summary>
    /// These null initializers run before the static constructor body, which then replaces each
    /// one, so once initialization completes no getter returns null.
    /// </summary>
    private static SqlOperatorFormat operatorFormat = (SqlOperatorFormat ) null;
    private static QueryOptions queryOptions = (QueryOptions ) null;
    private static InsertOptions insertOptions = (InsertOptions ) null;
    private static DatabaseCreatorOptions databaseCreatorOptions = (DatabaseCreatorOptions ) null;
    private static ProviderOptions providerOptions = (ProviderOptions ) null;
    private static ValueConverterRegistry valueConverters = (ValueConverterRegistry ) null;
    private static SpatialSettings spatialSettings = (SpatialSettings ) null;

    /// <summary>
    /// Private and empty: the class is used only through its static members.
    /// </summary>
    private ProviderRegistry()
    {
    }

    /// <summary>
    /// The runtime runs this once, before the first access to any static member, and concurrent
    /// first accesses wait until it finishes.
    /// </summary>
    static ProviderRegistry()
    {
      ProviderRegistry.SetOperatorFormat(new SqlOperatorFormat());
      ProviderRegistry.SetQueryOptions(new QueryOptions());
      ProviderRegistry.SetInsertOptions(new InsertOptions());
      ProviderRegistry.SetDatabaseCreatorOptions(new DatabaseCreatorOptions());
      ProviderRegistry.SetProviderOptions(new ProviderOptions());
      ProviderRegistry.SetValueConverters(new ValueConverterRegistry());
      ProviderRegistry.SetSpatialSettings(new SpatialSettings());
      // This must run after SetProviderOptions. Otherwise GetProviderOptions would return null and
      // this line would throw a NullReferenceException inside the type initializer, leaving the
      // registry unusable.
      ProviderRegistry.GetProviderOptions().SetSupportsParameters(Db2ServerInfo.GetSupportsParameters());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static SqlOperatorFormat GetSqlOperatorFormat()
    {
      return ProviderRegistry.operatorFormat;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetOperatorFormat(SqlOperatorFormat value)
    {
      ProviderRegistry.operatorFormat = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static QueryOptions GetQueryOptions()
    {
      return ProviderRegistry.queryOptions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetQueryOptions(QueryOptions value)
    {
      ProviderRegistry.queryOptions = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static InsertOptions GetInsertOptions()
    {
      return ProviderRegistry.insertOptions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetInsertOptions(InsertOptions value)
    {
      ProviderRegistry.insertOptions = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static DatabaseCreatorOptions GetDatabaseCreatorOptions()
    {
      return ProviderRegistry.databaseCreatorOptions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetDatabaseCreatorOptions(DatabaseCreatorOptions value)
    {
      ProviderRegistry.databaseCreatorOptions = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static ProviderOptions GetProviderOptions()
    {
      return ProviderRegistry.providerOptions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetProviderOptions(ProviderOptions value)
    {
      ProviderRegistry.providerOptions = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static ValueConverterRegistry GetValueConverters()
    {
      return ProviderRegistry.valueConverters;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetValueConverters(ValueConverterRegistry value)
    {
      ProviderRegistry.valueConverters = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static SpatialSettings GetSpatialSettings()
    {
      return ProviderRegistry.spatialSettings;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private static void SetSpatialSettings(SpatialSettings value)
    {
      ProviderRegistry.spatialSettings = value;
    }
  }
}
