/*
 * Two configuration elements that mirror settings objects reached through ProviderRegistry: one
 * for spatial defaults, one for the batch options returned by
 * GetInsertOptions().GetExtraOptions(). Each constructor copies the current settings into the
 * element. PostDeserialize copies the element's values back once the configuration system has read
 * its attributes. Every property is stored in the ConfigurationElement indexer under the same key
 * as its attribute name, so the two strings in each property and its attribute must change
 * together.
 */
using System.Configuration;
using System.ComponentModel;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a config section with Devart.Common.Entity settings.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderSpatialConfigurationSection : ConfigurationElement
  {
    public EntityProviderSpatialConfigurationSection()
    {
      // Preloading happens on every construction, so an element built without any configuration
      // being read still reports the current settings.
      EntityProviderSpatialConfigurationSection.CopyFromSettings(ProviderRegistry.GetSpatialSettings(), this);
    }
    
    protected override void PostDeserialize()
    {
      // Runs after the attributes are read, so the settings receive the loaded values; all five
      // values are written, not only those named in the configuration.
      EntityProviderSpatialConfigurationSection.CopyToSettings(this, ProviderRegistry.GetSpatialSettings());
    }
    
    /// <summary>
    /// Each setter pairs with the getter CopyFromSettings reads, so copying from the settings and
    /// back yields the same values.
    /// </summary>
    private static void CopyToSettings(EntityProviderSpatialConfigurationSection section, SpatialSettings settings)
    {
      settings.SetGeometryDefaultSrid(section.GeometryDefaultSrid);
      settings.SetGeographyDefaultSrid(section.GeographyDefaultSrid);
      settings.SetAlwaysUseGeometryDefaultSrid(section.AlwaysUseGeometryDefaultSrid);
      settings.SetAlwaysUseGeographyDefaultSrid(section.AlwaysUseGeographyDefaultSrid);
      settings.SetPrecisionModel(section.PrecisionModel);
    }
    
    private static void CopyFromSettings(SpatialSettings settings, EntityProviderSpatialConfigurationSection section)
    {
      section.GeometryDefaultSrid = settings.GetGeometryDefaultSrid();
      section.GeographyDefaultSrid = settings.GetGeographyDefaultSrid();
      section.AlwaysUseGeometryDefaultSrid = settings.GetAlwaysUseGeometryDefaultSrid();
      section.AlwaysUseGeographyDefaultSrid = settings.GetAlwaysUseGeographyDefaultSrid();
      section.PrecisionModel = settings.GetPrecisionModel();
    }

    [ConfigurationPropertyAttribute("GeometryDefaultSrid")]
    public int GeometryDefaultSrid
    {
      // Reads and writes go through the element's property bag keyed by the attribute name, so
      // CopyToSettings sees whatever deserialization or the constructor left there.
      get { return (int) this["GeometryDefaultSrid"]; }
      set { this["GeometryDefaultSrid"] = value; }
    }

    [ConfigurationPropertyAttribute("GeographyDefaultSrid")]
    public int GeographyDefaultSrid
    {
      get { return (int) this["GeographyDefaultSrid"]; }
      set { this["GeographyDefaultSrid"] = value; }
    }

    [ConfigurationPropertyAttribute("AlwaysUseGeometryDefaultSrid")]
    public bool AlwaysUseGeometryDefaultSrid
    {
      get { return (bool) this["AlwaysUseGeometryDefaultSrid"]; }
      set { this["AlwaysUseGeometryDefaultSrid"] = value; }
    }

    [ConfigurationPropertyAttribute("AlwaysUseGeographyDefaultSrid")]
    public bool AlwaysUseGeographyDefaultSrid
    {
      get { return (bool) this["AlwaysUseGeographyDefaultSrid"]; }
      set { this["AlwaysUseGeographyDefaultSrid"] = value; }
    }

    [ConfigurationPropertyAttribute("PrecisionModel")]
    public double PrecisionModel
    {
      get { return (double) this["PrecisionModel"]; }
      set { this["PrecisionModel"] = value; }
    }
  }

  /// <summary> Represents a config section with Devart.Data.DB2.Entity settings. </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderCommonBatchUpdateConfigurationSection : ConfigurationElement
  {
    public EntityProviderCommonBatchUpdateConfigurationSection()
    {
      // The constructor and PostDeserialize each call GetInsertOptions().GetExtraOptions() afresh,
      // so they read and write whatever object it returns at that call.
      EntityProviderCommonBatchUpdateConfigurationSection.CopyFromOptions(ProviderRegistry.GetInsertOptions().GetExtraOptions(), this);
    }
    
    protected override void PostDeserialize()
    {
      // Writes all three batch values, replacing what the options held before the configuration
      // was read.
      EntityProviderCommonBatchUpdateConfigurationSection.CopyToOptions(this, ProviderRegistry.GetInsertOptions().GetExtraOptions());
    }
    
    private static void CopyToOptions(EntityProviderCommonBatchUpdateConfigurationSection section, BatchUpdateOptions options)
    {
      // The pairings here (each attribute to the option of the same name) must be the exact
      // inverse of CopyFromOptions, or a load followed by a save changes values.
      options.AsynchronousBatch = section.AsynchronousBatch;
      options.BatchSize = section.BatchSize;
      options.Enabled = section.Enabled;
    }
    
    private static void CopyFromOptions(BatchUpdateOptions options, EntityProviderCommonBatchUpdateConfigurationSection section)
    {
      section.AsynchronousBatch = options.AsynchronousBatch;
      section.BatchSize = options.BatchSize;
      section.Enabled = options.Enabled;
    }

    [ConfigurationPropertyAttribute("Enabled")]
    public bool Enabled
    {
      get { return (bool) this["Enabled"]; }
      set { this["Enabled"] = value; }
    }

    [ConfigurationPropertyAttribute("BatchSize")]
    public int BatchSize
    {
      // BatchSize is copied as read; nothing here checks its range.
      get { return (int) this["BatchSize"]; }
      set { this["BatchSize"] = value; }
    }

    [ConfigurationPropertyAttribute("AsynchronousBatch")]
    public bool AsynchronousBatch
    {
      get { return (bool) this["AsynchronousBatch"]; }
      set { this["AsynchronousBatch"] = value; }
    }
  }
}
