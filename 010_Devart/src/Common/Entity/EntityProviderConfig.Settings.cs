/*
 * Process-wide option groups of the entity provider and the static EntityProviderConfig that hands them
 * out. The public DB2 configuration classes and the app.config section elements read and write these
 * groups; the generators read them while building SQL.
 */
using System;
using System.Configuration;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Base of the public configuration groups; it carries no state of its own.
  /// </summary>
  public abstract class DbEntityProviderConfig
  {
    protected DbEntityProviderConfig()
    {
    }
  }

  /// <summary>
  /// Holds the shared option groups. Each group is created once and lives for the application domain,
  /// so a value set through one facade is seen by every reader.
  /// </summary>
  internal static class EntityProviderConfig
  {
    private static readonly SqlFormatSettings sqlFormatting = new SqlFormatSettings();
    private static readonly ProviderOptions queryOptions = new ProviderOptions();
    private static readonly ProviderOptions codeFirstOptions = new ProviderOptions();
    private static readonly ModificationSettings dmlOptions = new ModificationSettings();
    private static readonly DatabaseScriptSettings databaseScript = new DatabaseScriptSettings();
    private static readonly WorkaroundConfigOptions workarounds = new WorkaroundConfigOptions();
    private static readonly EntityProviderSettings current = new EntityProviderSettings();
    private static readonly QuerySettings querySettings = new QuerySettings();
    private static readonly DmlOptionsView dmlOptionsView = new DmlOptionsView();

    public static SqlFormatSettings GetSqlFormatting()
    {
      return sqlFormatting;
    }

    public static ProviderOptions GetQueryOptions()
    {
      return queryOptions;
    }

    public static ModificationSettings GetDmlOptions()
    {
      return dmlOptions;
    }

    public static DatabaseScriptSettings GetDatabaseScript()
    {
      return databaseScript;
    }

    public static WorkaroundConfigOptions GetWorkarounds()
    {
      return workarounds;
    }

    public static ProviderOptions CodeFirstOptions
    {
      get { return codeFirstOptions; }
    }

    public static DmlOptionsView DmlOptions
    {
      get { return dmlOptionsView; }
    }

    public static QuerySettings QueryOptions
    {
      get { return querySettings; }
    }

    public static DatabaseScriptSettings DatabaseScriptOptions
    {
      get { return databaseScript; }
    }

    public static EntityProviderSettings Instance
    {
      get { return current; }
    }

    public static EntityProviderSettings Current
    {
      get { return current; }
    }

    public static EntityProviderSettings GetCurrent()
    {
      return current;
    }

    /// <summary>
    /// Operators and separators of the generated SQL.
    /// </summary>
    public static SqlSyntax Syntax()
    {
      return SqlSyntax.Instance;
    }
  }

  /// <summary>
  /// Operators and separators of the generated SQL, taken from the SQL formatting group.
  /// </summary>
  internal sealed class SqlSyntax
  {
    internal static readonly SqlSyntax Instance = new SqlSyntax();

    private SqlSyntax()
    {
    }

    private static SqlFormatSettings Settings
    {
      get { return EntityProviderConfig.GetSqlFormatting(); }
    }

    public string Separator() { return Settings.ListSeparator; }
    public string ConcatOperator() { return Settings.ConcatOperator; }
    public string PlusOperator() { return Settings.PlusOperator; }
    public string MinusOperator() { return Settings.MinusOperator; }
    public string MultiplyOperator() { return Settings.MultiplyOperator; }
    public string DivideOperator() { return Settings.DivideOperator; }
    public string EqualsOperator() { return Settings.EqualsOperator; }
  }

  /// <summary>
  /// Settings read through EntityProviderConfig.Instance / Current: the manifest-token form and the
  /// separators taken from the SQL formatting group.
  /// </summary>
  internal class EntityProviderSettings
  {
    /// <summary>
    /// True when the provider manifest token is the product name alone, without the server version.
    /// </summary>
    public bool UseShortName
    {
      get { return EntityProviderConfig.GetWorkarounds().GetUseInvariantProviderManifestToken(); }
    }

    public string ConcatOperator
    {
      get { return EntityProviderConfig.GetSqlFormatting().ConcatOperator; }
    }

    public string ArgumentSeparator
    {
      get { return EntityProviderConfig.GetSqlFormatting().ListSeparator; }
    }

    public DatabaseScriptSettings GetDatabaseScript()
    {
      return EntityProviderConfig.GetDatabaseScript();
    }

    /// <summary>
    /// Constants and parameters are always written as literals when ParametersAsLiterals is set for
    /// queries.
    /// </summary>
    public bool IsConstantParameterAlwaysReplaceableMode()
    {
      return EntityProviderConfig.QueryOptions.SubstituteParameters;
    }
  }

  /// <summary>
  /// Query options read by the command translators; ParametersAsLiterals is kept in the query group.
  /// </summary>
  internal class QuerySettings
  {
    public bool SubstituteParameters
    {
      get { return EntityProviderConfig.GetQueryOptions().UseDateTimeAsDate; }
    }
  }

  /// <summary>
  /// Options of the database script: the schema behaviour and the foreign key flags.
  /// </summary>
  internal class DatabaseScriptSettings
  {
    private readonly SchemaConfigOptions schema = new SchemaConfigOptions();
    private readonly GeneratorOptions foreignKey = new GeneratorOptions();

    public SchemaConfigOptions GetSchema()
    {
      return schema;
    }

    public SchemaConfigOptions Schema
    {
      get { return schema; }
    }

    /// <summary>
    /// The foreign key flags reuse GeneratorOptions: QuoteNames is Enabled, EmitSchemaNames is
    /// IndexCreation.
    /// </summary>
    public GeneratorOptions GetForeignKey()
    {
      return foreignKey;
    }

    public DeleteDatabaseBehaviour GetDeleteDatabaseBehaviour()
    {
      return schema.GetDeleteDatabaseBehaviour();
    }
  }

  internal class SchemaConfigOptions
  {
    private DeleteDatabaseBehaviour deleteDatabaseBehaviour = DeleteDatabaseBehaviour.ModelObjectsOnly;

    public DeleteDatabaseBehaviour GetDeleteDatabaseBehaviour()
    {
      return deleteDatabaseBehaviour;
    }

    public void SetDeleteDatabaseBehaviour(DeleteDatabaseBehaviour value)
    {
      deleteDatabaseBehaviour = value;
    }

    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      get { return deleteDatabaseBehaviour; }
      set { deleteDatabaseBehaviour = value; }
    }
  }

  internal class WorkaroundConfigOptions
  {
    private bool ignoreSchemaName;
    private bool ignoreDboSchemaName;
    private bool disableQuoting;
    private bool useInvariantProviderManifestToken;

    public bool GetIgnoreSchemaName() { return ignoreSchemaName; }
    public void SetIgnoreSchemaName(bool value) { ignoreSchemaName = value; }
    public bool GetIgnoreDboSchemaName() { return ignoreDboSchemaName; }
    public void SetIgnoreDboSchemaName(bool value) { ignoreDboSchemaName = value; }
    public bool GetDisableQuoting() { return disableQuoting; }
    public void SetDisableQuoting(bool value) { disableQuoting = value; }
    public bool GetUseInvariantProviderManifestToken() { return useInvariantProviderManifestToken; }
    public void SetUseInvariantProviderManifestToken(bool value) { useInvariantProviderManifestToken = value; }
  }

  /// <summary>
  /// Method-style access to the DML options held in ModificationSettings: UseBatching is
  /// EmptyUpdates, ReturnGeneratedValues is ReuseParameters and the group's Enabled flag is
  /// ParametersAsLiterals. The batch update flags live in its GenerationSettings.
  /// </summary>
  internal static class ModificationSettingsExtensions
  {
    public static GenerationSettings GetBatchUpdates(this ModificationSettings options) { return options.Settings; }
    public static void SetEmptyUpdates(this ModificationSettings options, bool value) { options.UseBatching = value; }
    public static void SetInsertNullBehaviour(this ModificationSettings options, InsertNullBehaviour value) { options.NullBehaviour = value; }
    public static bool GetParametersAsLiterals(this ModificationSettings options) { return options.Enabled; }
    public static void SetParametersAsLiterals(this ModificationSettings options, bool value) { options.Enabled = value; }
    public static void SetReuseParameters(this ModificationSettings options, bool value) { options.ReturnGeneratedValues = value; }

    /// <summary>
    /// Native mode sends the commands one by one; it is on while batch updates are switched off.
    /// </summary>
    public static bool IsNativeMode(this ModificationSettings options) { return options.Enabled; }
  }

  /// <summary>
  /// DML options read as EntityProviderConfig.DmlOptions.BatchUpdates.Enabled.
  /// </summary>
  internal class DmlOptionsView
  {
    public BatchUpdateSettings BatchUpdates
    {
      get { return new BatchUpdateSettings(EntityProviderConfig.GetDmlOptions().Settings); }
    }
  }

  /// <summary>
  /// Method-style access to the batch update flags held in GenerationSettings.
  /// </summary>
  internal static class GenerationSettingsExtensions
  {
    public static void SetEnabled(this GenerationSettings settings, bool value) { settings.AllowNullValues = value; }
    public static void SetBatchSize(this GenerationSettings settings, int value) { settings.Timeout = value; }
    public static void SetAsynchronousBatch(this GenerationSettings settings, bool value) { settings.CaseSensitive = value; }
    public static void SetConcurrencyCheck(this GenerationSettings settings, bool value) { settings.UseDefaultSchema = value; }
    public static void SetBatchStoredProcedures(this GenerationSettings settings, bool value) { settings.IncludeMetadata = value; }
    public static bool BatchStoredProcedures(this GenerationSettings settings) { return settings.IncludeMetadata; }
    public static bool ValidateRowsAffected(this GenerationSettings settings) { return settings.UseDefaultSchema; }
  }

  /// <summary>
  /// Property view of the batch update group, read as DmlOptions.BatchUpdates.Enabled.
  /// </summary>
  internal class BatchUpdateSettings
  {
    private readonly GenerationSettings settings;

    public BatchUpdateSettings(GenerationSettings settings)
    {
      this.settings = settings;
    }

    public bool Enabled
    {
      get { return settings.AllowNullValues; }
    }

    public int BatchSize
    {
      get { return settings.Timeout; }
    }

    public bool Asynchronous
    {
      get { return settings.CaseSensitive; }
    }
  }

  /// <summary>
  /// Method-style access to the query option flags held in ProviderOptions: UseLegacyNaming is
  /// NoEscapeLike, RemoveSchemaFromDefaultConstraintName is CaseInsensitiveLike,
  /// TruncateLongDefaultNames is UseCSharpNullComparisonBehavior, UseDateTimeAsDate is
  /// ParametersAsLiterals and Features are the query optimizations.
  /// </summary>
  internal static class ProviderOptionsExtensions
  {
  }

  /// <summary>
  /// Method-style access to the SQL formatting flags: ExtraSpaces is OperatorSpacing,
  /// MultilineStatements is UseLineBreaks, Indenting is QualifyWithSchema and ColumnListStacking is
  /// QualifyNames.
  /// </summary>
  internal static class SqlFormatSettingsExtensions
  {
    public static bool GetExtraSpaces(this SqlFormatSettings settings) { return settings.OperatorSpacing; }
    public static bool GetMultilineStatements(this SqlFormatSettings settings) { return settings.UseLineBreaks; }
    public static void SetMultilineStatements(this SqlFormatSettings settings, bool value) { settings.UseLineBreaks = value; }
    public static bool GetIndenting(this SqlFormatSettings settings) { return settings.QualifyWithSchema; }
    public static void SetIndenting(this SqlFormatSettings settings, bool value) { settings.QualifyWithSchema = value; }
    public static bool GetColumnListStacking(this SqlFormatSettings settings) { return settings.QualifyNames; }
    public static void SetColumnListStacking(this SqlFormatSettings settings, bool value) { settings.QualifyNames = value; }
    public static string GetListSeparator(this SqlFormatSettings settings) { return settings.ListSeparator; }
    public static string GetAssignment(this SqlFormatSettings settings) { return settings.AssignOperator; }
  }

  /// <summary>
  /// Kind of process that hosts the provider, as found by ToolDetector.
  /// </summary>
  internal enum HostToolKind
  {
    NotDetected = 0,
    Unknown,
    Application,
    Designer,
    EdmGen,
    Migrations
  }

  /// <summary>
  /// Host kinds the provider treats specially: design time is the model designer process.
  /// </summary>
  internal static class ProviderMode
  {
    public const HostToolKind DesignTime = HostToolKind.Designer;
    public const HostToolKind ModelDesigner = HostToolKind.EdmGen;
  }

  /// <summary>
  /// Switches read at run time: whether the configuration file section is read at design time and
  /// whether unbounded LOB columns may use the (max) store types.
  /// </summary>
  internal static class ConfigurationState
  {
    private static bool shouldLoad = true;
    private static bool canSetMaxSize = true;

    public static bool ShouldLoad()
    {
      return shouldLoad;
    }

    public static void SetShouldLoad(bool value)
    {
      shouldLoad = value;
    }

    public static bool CanSetMaxSize()
    {
      return canSetMaxSize;
    }

    public static void SetCanSetMaxSize(bool value)
    {
      canSetMaxSize = value;
    }
  }

  #region Configuration section bases

  /// <summary>
  /// Batch update element: Enabled, BatchSize and AsynchronousBatch, seeded from and written back to
  /// the shared DML options.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class EntityProviderCommonBatchUpdateConfigurationSection : ConfigurationElement
  {
    public EntityProviderCommonBatchUpdateConfigurationSection()
    {
      GenerationSettings config = EntityProviderConfig.GetDmlOptions().Settings;
      Enabled = config.AllowNullValues;
      BatchSize = config.Timeout;
      AsynchronousBatch = config.CaseSensitive;
    }

    // Mono resets the constructor's values before reading the element; left-out attributes keep these.
    protected override void Init()
    {
      base.Init();
      GenerationSettings config = EntityProviderConfig.GetDmlOptions().Settings;
      Enabled = config.AllowNullValues;
      BatchSize = config.Timeout;
      AsynchronousBatch = config.CaseSensitive;
    }

    protected override void PostDeserialize()
    {
      GenerationSettings config = EntityProviderConfig.GetDmlOptions().Settings;
      config.SetEnabled(Enabled);
      config.SetBatchSize(BatchSize);
      config.SetAsynchronousBatch(AsynchronousBatch);
    }

    [ConfigurationProperty("Enabled")]
    public bool Enabled
    {
      get { return (bool)this["Enabled"]; }
      set { this["Enabled"] = value; }
    }

    [ConfigurationProperty("BatchSize")]
    public int BatchSize
    {
      get { return (int)this["BatchSize"]; }
      set { this["BatchSize"] = value; }
    }

    [ConfigurationProperty("AsynchronousBatch")]
    public bool AsynchronousBatch
    {
      get { return (bool)this["AsynchronousBatch"]; }
      set { this["AsynchronousBatch"] = value; }
    }
  }

  /// <summary>
  /// Query options element: NoEscapeLike, UseCSharpNullComparisonBehavior and ParametersAsLiterals.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class EntityProviderQueryConfigurationSection : ConfigurationElement
  {
    public EntityProviderQueryConfigurationSection()
    {
      ProviderOptions config = EntityProviderConfig.GetQueryOptions();
      NoEscapeLike = config.UseLegacyNaming;
      UseCSharpNullComparisonBehavior = config.TruncateLongDefaultNames;
      ParametersAsLiterals = config.UseDateTimeAsDate;
    }

    // Mono resets the constructor's values before reading the element; left-out attributes keep these.
    protected override void Init()
    {
      base.Init();
      ProviderOptions config = EntityProviderConfig.GetQueryOptions();
      NoEscapeLike = config.UseLegacyNaming;
      UseCSharpNullComparisonBehavior = config.TruncateLongDefaultNames;
      ParametersAsLiterals = config.UseDateTimeAsDate;
    }

    protected override void PostDeserialize()
    {
      ProviderOptions config = EntityProviderConfig.GetQueryOptions();
      config.UseLegacyNaming = NoEscapeLike;
      config.TruncateLongDefaultNames = UseCSharpNullComparisonBehavior;
      config.UseDateTimeAsDate = ParametersAsLiterals;
    }

    [ConfigurationProperty("NoEscapeLike")]
    public bool NoEscapeLike
    {
      get { return (bool)this["NoEscapeLike"]; }
      set { this["NoEscapeLike"] = value; }
    }

    [ConfigurationProperty("UseCSharpNullComparisonBehavior")]
    public bool UseCSharpNullComparisonBehavior
    {
      get { return (bool)this["UseCSharpNullComparisonBehavior"]; }
      set { this["UseCSharpNullComparisonBehavior"] = value; }
    }

    [ConfigurationProperty("ParametersAsLiterals")]
    public bool ParametersAsLiterals
    {
      get { return (bool)this["ParametersAsLiterals"]; }
      set { this["ParametersAsLiterals"] = value; }
    }
  }

  /// <summary>
  /// Code-first options element: the default constraint and index naming flags.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class EntityProviderCodeFirstConfigurationSection : ConfigurationElement
  {
    public EntityProviderCodeFirstConfigurationSection()
    {
      RemoveSchemaFromDefaultConstraintName = EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName;
      AddTableNameInDefaultIndexName = EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName;
    }

    // Mono resets the constructor's values before reading the element; left-out attributes keep these.
    protected override void Init()
    {
      base.Init();
      RemoveSchemaFromDefaultConstraintName = EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName;
      AddTableNameInDefaultIndexName = EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName;
    }

    protected override void PostDeserialize()
    {
      EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = RemoveSchemaFromDefaultConstraintName;
      EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName = AddTableNameInDefaultIndexName;
    }

    [ConfigurationProperty("RemoveSchemaFromDefaultConstraintName")]
    public bool RemoveSchemaFromDefaultConstraintName
    {
      get { return (bool)this["RemoveSchemaFromDefaultConstraintName"]; }
      set { this["RemoveSchemaFromDefaultConstraintName"] = value; }
    }

    [ConfigurationProperty("AddTableNameInDefaultIndexName")]
    public bool AddTableNameInDefaultIndexName
    {
      get { return (bool)this["AddTableNameInDefaultIndexName"]; }
      set { this["AddTableNameInDefaultIndexName"] = value; }
    }
  }

  #endregion
}
