/*
 * Holds code-first options for the DB2 provider. Three flags are stored on the instance, and the
 * naming options read and write the shared object returned by
 * ProviderRegistry.GetValueConverters(). A change to those naming options is therefore seen by
 * every reader of that shared object, not only by this instance.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  public class DB2EntityProviderCodeFirstConfig : DbEntityProviderConfig
  {
    private bool useNonUnicodeStrings = false;
    private bool useNonLobStrings = false;
    private bool useDateTimeAsDate = false;

    internal DB2EntityProviderCodeFirstConfig()
    {
      // Writes into the shared converter settings, so building this config turns
      // TruncateLongDefaultNames back on for everything that reads them.
      this.TruncateLongDefaultNames = true;
    }

    public bool RemoveSchemaFromDefaultConstraintName
    {
      get { return ProviderRegistry.GetValueConverters().RemoveSchemaFromDefaultConstraintName; }
      set { ProviderRegistry.GetValueConverters().RemoveSchemaFromDefaultConstraintName = value; }
    }

    public bool AddTableNameInDefaultIndexName
    {
      get { return ProviderRegistry.GetValueConverters().AddTableNameInDefaultIndexName; }
      set { ProviderRegistry.GetValueConverters().AddTableNameInDefaultIndexName = value; }
    }

    public bool UseNonUnicodeStrings
    {
      get { return this.useNonUnicodeStrings; }
      set { this.useNonUnicodeStrings = value; }
    }

    public bool UseNonLobStrings
    {
      get { return this.useNonLobStrings; }
      set { this.useNonLobStrings = value; }
    }

    public bool UseDateTimeAsDate
    {
      get { return this.useDateTimeAsDate; }
      set { this.useDateTimeAsDate = value; }
    }

    public bool TruncateLongDefaultNames
    {
      get { return ProviderRegistry.GetValueConverters().TruncateLongDefaultNames; }
      set { ProviderRegistry.GetValueConverters().TruncateLongDefaultNames = value; }
    }

    public bool TruncateAllLongNames
    {
      get { return ProviderRegistry.GetValueConverters().TruncateAllLongNames; }
      set { ProviderRegistry.GetValueConverters().TruncateAllLongNames = value; }
    }
  }
}
