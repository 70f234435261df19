/*
 * Reads the provider's configuration section into the provider's settings objects. Each element
 * first records which attribute names appear on its own start tag. After the base reader has
 * filled the properties, the element's PostDeserialize copies only those named values into the
 * matching part of DB2EntityProviderConfig.Instance. Attributes left out of the file therefore
 * keep whatever value the settings already had. The query, DML, formatting and workaround settings
 * forward to ProviderRegistry's shared options, so loading the section changes them for the whole
 * process. Nested elements, such as BatchUpdates inside DmlOptions, record and apply their own
 * attributes.
 */
#region Using Directives

using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Xml;

#endregion

namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// The "Devart.Data.DB2.Entity" section of the application's configuration file; its elements
  /// write the attributes they are given to DB2EntityProviderConfig.Instance.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderConfigurationSection : ConfigurationSection
  {
    private DB2EntityProviderConfigurationSection()
    {
    }

    /// <summary>
    /// Declaring "xmlns" as a property lets the section's start tag carry a namespace attribute;
    /// otherwise the configuration reader would reject it as unrecognized.
    /// </summary>
    [ConfigurationProperty("xmlns")]
    public string Xmlns
    {
      // Each value lives in ConfigurationElement's property bag under the attribute name, so the
      // indexer key must equal the name in the ConfigurationProperty attribute. The same holds for
      // every property below.
      get { return (string)base["xmlns"]; }
      set { base["xmlns"] = value; }
    }

    /// <summary>
    /// Each child element is read by its own instance, and only that instance's PostDeserialize
    /// writes the attributes of that tag.
    /// </summary>
    [ConfigurationProperty("SqlFormatting")]
    public DB2EntityProviderSqlFormattingConfigurationElement SqlFormatting
    {
      get { return (DB2EntityProviderSqlFormattingConfigurationElement)base["SqlFormatting"]; }
      set { base["SqlFormatting"] = value; }
    }

    [ConfigurationProperty("QueryOptions")]
    public DB2EntityProviderQueryConfigurationElement QueryOptions
    {
      get { return (DB2EntityProviderQueryConfigurationElement)base["QueryOptions"]; }
      set { base["QueryOptions"] = value; }
    }

    [ConfigurationProperty("DmlOptions")]
    public DB2EntityProviderDmlConfigurationElement DmlOptions
    {
      get { return (DB2EntityProviderDmlConfigurationElement)base["DmlOptions"]; }
      set { base["DmlOptions"] = value; }
    }

    [ConfigurationProperty("CodeFirstOptions")]
    public DB2EntityProviderCodeFirstConfigurationElement CodeFirstOptions
    {
      get { return (DB2EntityProviderCodeFirstConfigurationElement)base["CodeFirstOptions"]; }
      set { base["CodeFirstOptions"] = value; }
    }

    [ConfigurationProperty("Workarounds")]
    public DB2EntityProviderWorkaroundConfigurationElement Workarounds
    {
      get { return (DB2EntityProviderWorkaroundConfigurationElement)base["Workarounds"]; }
      set { base["Workarounds"] = value; }
    }

    [ConfigurationProperty("DatabaseScript")]
    public DB2EntityProviderDatabaseScriptConfigurationSection DatabaseScript
    {
      get { return (DB2EntityProviderDatabaseScriptConfigurationSection)base["DatabaseScript"]; }
      set { base["DatabaseScript"] = value; }
    }
  }

  /// <summary>
  /// An element of the section: once read, the attributes that the file gives are written to the
  /// settings, and those it leaves out keep their values.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DB2EntityProviderConfigurationElement : ConfigurationElement
  {
    /// <summary>
    /// Holds the attribute names of this instance's start tag only, in document order; names such
    /// as xmlns may be included and are simply never asked for.
    /// </summary>
    private readonly List<string> given = new List<string>();

    /// <summary>
    /// Notes the attributes that the file gives, whatever their values (Mono tells a value equal to
    /// the attribute's default as not set here).
    /// </summary>
    protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
    {
      // MoveToFirstAttribute returns false on a tag without attributes, so an empty tag records
      // nothing and every setting keeps its value.
      for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
        this.given.Add(reader.Name);
      // Returns the reader from the last attribute to the element node, where the base
      // deserializer expects to start; left on an attribute, the base would read from the wrong
      // position.
      reader.MoveToElement();
      // Runs after the names are collected, so the list is complete when PostDeserialize copies
      // the values.
      base.DeserializeElement(reader, serializeCollectionKey);
    }

    /// <summary>
    /// Uses an exact, case-sensitive string match, which is how XML attribute names compare.
    /// </summary>
    protected bool IsGiven(string name)
    {
      return this.given.Contains(name);
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderSqlFormattingConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // For example, <SqlFormatting ExtraSpaces="true" /> sets ExtraSpaces to true and leaves
      // MultilineStatements as it was, even if code set it earlier. An explicit "false" is written
      // through, because only presence is tested, not the value.
      DB2EntityProviderSqlFormattingConfig config = DB2EntityProviderConfig.Instance.SqlFormatting;
      if (this.IsGiven("ExtraSpaces"))
        config.ExtraSpaces = this.ExtraSpaces;
      if (this.IsGiven("MultilineStatements"))
        config.MultilineStatements = this.MultilineStatements;
    }

    [ConfigurationProperty("ExtraSpaces")]
    public bool ExtraSpaces
    {
      get { return (bool)base["ExtraSpaces"]; }
      set { base["ExtraSpaces"] = value; }
    }

    [ConfigurationProperty("MultilineStatements")]
    public bool MultilineStatements
    {
      get { return (bool)base["MultilineStatements"]; }
      set { base["MultilineStatements"] = value; }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderQueryConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      DB2EntityProviderQueryConfig config = DB2EntityProviderConfig.Instance.QueryOptions;
      if (this.IsGiven("NoEscapeLike"))
        config.NoEscapeLike = this.NoEscapeLike;
      if (this.IsGiven("CaseInsensitiveLike"))
        config.CaseInsensitiveLike = this.CaseInsensitiveLike;
      if (this.IsGiven("CaseInsensitiveComparison"))
        config.CaseInsensitiveComparison = this.CaseInsensitiveComparison;
      if (this.IsGiven("ParametersAsLiterals"))
        config.ParametersAsLiterals = this.ParametersAsLiterals;
    }

    [ConfigurationProperty("NoEscapeLike")]
    public bool NoEscapeLike
    {
      get { return (bool)base["NoEscapeLike"]; }
      set { base["NoEscapeLike"] = value; }
    }

    [ConfigurationProperty("CaseInsensitiveLike")]
    public bool CaseInsensitiveLike
    {
      get { return (bool)base["CaseInsensitiveLike"]; }
      set { base["CaseInsensitiveLike"] = value; }
    }

    [ConfigurationProperty("CaseInsensitiveComparison")]
    public bool CaseInsensitiveComparison
    {
      get { return (bool)base["CaseInsensitiveComparison"]; }
      set { base["CaseInsensitiveComparison"] = value; }
    }

    [ConfigurationProperty("ParametersAsLiterals")]
    public bool ParametersAsLiterals
    {
      get { return (bool)base["ParametersAsLiterals"]; }
      set { base["ParametersAsLiterals"] = value; }
    }
  }

  /// <summary>
  /// Has no PostDeserialize of its own; the batch settings are applied by the nested BatchUpdates
  /// element.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderDmlConfigurationElement : DB2EntityProviderConfigurationElement
  {
    [ConfigurationProperty("BatchUpdates")]
    public DB2EntityProviderBatchUpdateConfigurationElement BatchUpdates
    {
      get { return (DB2EntityProviderBatchUpdateConfigurationElement)base["BatchUpdates"]; }
      set { base["BatchUpdates"] = value; }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderBatchUpdateConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // Writes into the BatchUpdates object under DmlOptions, whose properties forward to
      // ProviderRegistry's insert options.
      DB2EntityProviderBatchUpdateConfig config = DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates;
      if (this.IsGiven("Enabled"))
        config.Enabled = this.Enabled;
      // A BatchSize that is not an integer makes the base reader fail before this point, so only
      // parsed numbers reach the setting.
      if (this.IsGiven("BatchSize"))
        config.BatchSize = this.BatchSize;
      if (this.IsGiven("ConcurrencyCheck"))
        config.ConcurrencyCheck = this.ConcurrencyCheck;
    }

    [ConfigurationProperty("Enabled")]
    public bool Enabled
    {
      get { return (bool)base["Enabled"]; }
      set { base["Enabled"] = value; }
    }

    [ConfigurationProperty("BatchSize")]
    public int BatchSize
    {
      get { return (int)base["BatchSize"]; }
      set { base["BatchSize"] = value; }
    }

    [ConfigurationProperty("ConcurrencyCheck")]
    public bool ConcurrencyCheck
    {
      get { return (bool)base["ConcurrencyCheck"]; }
      set { base["ConcurrencyCheck"] = value; }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderCodeFirstConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // Each of the seven attributes is applied independently. For example, giving only
      // TruncateAllLongNames="true" changes that one switch and leaves the other six untouched.
      DB2EntityProviderCodeFirstConfig config = DB2EntityProviderConfig.Instance.CodeFirstOptions;
      if (this.IsGiven("RemoveSchemaFromDefaultConstraintName"))
        config.RemoveSchemaFromDefaultConstraintName = this.RemoveSchemaFromDefaultConstraintName;
      if (this.IsGiven("AddTableNameInDefaultIndexName"))
        config.AddTableNameInDefaultIndexName = this.AddTableNameInDefaultIndexName;
      if (this.IsGiven("UseNonUnicodeStrings"))
        config.UseNonUnicodeStrings = this.UseNonUnicodeStrings;
      if (this.IsGiven("UseNonLobStrings"))
        config.UseNonLobStrings = this.UseNonLobStrings;
      if (this.IsGiven("UseDateTimeAsDate"))
        config.UseDateTimeAsDate = this.UseDateTimeAsDate;
      if (this.IsGiven("TruncateLongDefaultNames"))
        config.TruncateLongDefaultNames = this.TruncateLongDefaultNames;
      if (this.IsGiven("TruncateAllLongNames"))
        config.TruncateAllLongNames = this.TruncateAllLongNames;
    }

    [ConfigurationProperty("RemoveSchemaFromDefaultConstraintName")]
    public bool RemoveSchemaFromDefaultConstraintName
    {
      get { return (bool)base["RemoveSchemaFromDefaultConstraintName"]; }
      set { base["RemoveSchemaFromDefaultConstraintName"] = value; }
    }

    [ConfigurationProperty("AddTableNameInDefaultIndexName")]
    public bool AddTableNameInDefaultIndexName
    {
      get { return (bool)base["AddTableNameInDefaultIndexName"]; }
      set { base["AddTableNameInDefaultIndexName"] = value; }
    }

    [ConfigurationProperty("UseNonUnicodeStrings")]
    public bool UseNonUnicodeStrings
    {
      get { return (bool)base["UseNonUnicodeStrings"]; }
      set { base["UseNonUnicodeStrings"] = value; }
    }

    [ConfigurationProperty("UseNonLobStrings")]
    public bool UseNonLobStrings
    {
      get { return (bool)base["UseNonLobStrings"]; }
      set { base["UseNonLobStrings"] = value; }
    }

    [ConfigurationProperty("UseDateTimeAsDate")]
    public bool UseDateTimeAsDate
    {
      get { return (bool)base["UseDateTimeAsDate"]; }
      set { base["UseDateTimeAsDate"] = value; }
    }

    [ConfigurationProperty("TruncateLongDefaultNames")]
    public bool TruncateLongDefaultNames
    {
      get { return (bool)base["TruncateLongDefaultNames"]; }
      set { base["TruncateLongDefaultNames"] = value; }
    }

    [ConfigurationProperty("TruncateAllLongNames")]
    public bool TruncateAllLongNames
    {
      get { return (bool)base["TruncateAllLongNames"]; }
      set { base["TruncateAllLongNames"] = value; }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderWorkaroundConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // Each property is written through the workaround settings object, whose setters forward to
      // ProviderRegistry's provider options; the attribute names here are matched, not the option
      // names behind them.
      DB2EntityProviderWorkaroundConfig config = DB2EntityProviderConfig.Instance.Workarounds;
      if (this.IsGiven("IgnoreSchemaName"))
        config.IgnoreSchemaName = this.IgnoreSchemaName;
      if (this.IsGiven("IgnoreDboSchemaName"))
        config.IgnoreDboSchemaName = this.IgnoreDboSchemaName;
      if (this.IsGiven("DisableQuoting"))
        config.DisableQuoting = this.DisableQuoting;
    }

    [ConfigurationProperty("IgnoreSchemaName")]
    public bool IgnoreSchemaName
    {
      get { return (bool)base["IgnoreSchemaName"]; }
      set { base["IgnoreSchemaName"] = value; }
    }

    [ConfigurationProperty("IgnoreDboSchemaName")]
    public bool IgnoreDboSchemaName
    {
      get { return (bool)base["IgnoreDboSchemaName"]; }
      set { base["IgnoreDboSchemaName"] = value; }
    }

    [ConfigurationProperty("DisableQuoting")]
    public bool DisableQuoting
    {
      get { return (bool)base["DisableQuoting"]; }
      set { base["DisableQuoting"] = value; }
    }
  }

  /// <summary>
  /// The tablespaces of the database script.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderTableConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // Tablespace names are copied as strings. An attribute given as "" is present, so it writes
      // the empty string over any earlier value.
      DB2EntityProviderTableConfig config = DB2EntityProviderConfig.Instance.DatabaseScript.Table;
      if (this.IsGiven("TableTablespace"))
        config.TableTablespace = this.TableTablespace;
      if (this.IsGiven("IndexTablespace"))
        config.IndexTablespace = this.IndexTablespace;
      if (this.IsGiven("LongTablespace"))
        config.LongTablespace = this.LongTablespace;
    }

    [ConfigurationProperty("TableTablespace")]
    public string TableTablespace
    {
      get { return (string)base["TableTablespace"]; }
      set { base["TableTablespace"] = value; }
    }

    [ConfigurationProperty("IndexTablespace")]
    public string IndexTablespace
    {
      get { return (string)base["IndexTablespace"]; }
      set { base["IndexTablespace"] = value; }
    }

    [ConfigurationProperty("LongTablespace")]
    public string LongTablespace
    {
      get { return (string)base["LongTablespace"]; }
      set { base["LongTablespace"] = value; }
    }
  }

  /// <summary>
  /// The identity clause of numeric key columns in the database script.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderColumnConfigurationElement : DB2EntityProviderConfigurationElement
  {
    protected override void PostDeserialize()
    {
      // The only attribute of this element; the configuration reader converts the text to a
      // NumericIdentityBehavior member before this check runs.
      if (this.IsGiven("NumericIdentityBehavior"))
        DB2EntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior = this.NumericIdentityBehavior;
    }

    [ConfigurationProperty("NumericIdentityBehavior")]
    public NumericIdentityBehavior NumericIdentityBehavior
    {
      get { return (NumericIdentityBehavior)base["NumericIdentityBehavior"]; }
      set { base["NumericIdentityBehavior"] = value; }
    }
  }
}
