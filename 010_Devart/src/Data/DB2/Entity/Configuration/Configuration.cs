namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Root class to access all configuration options for the entity data provider.
  /// </summary>
  public class DB2EntityProviderConfig : Common.Entity.DbEntityProviderConfig
  {
    #region Class Data

    /// <summary>
    /// Single shared instance, created once by the static constructor before any member of the type
    /// is first used.
    /// </summary>
    private static DB2EntityProviderConfig _instance;
    private DB2EntityProviderSqlFormattingConfig _sqlFormatting;
    private DB2EntityProviderQueryConfig _queryOptions;
    private DB2EntityProviderDmlConfig _dmlOptions;
    private DB2EntityProviderDatabaseScriptConfig _databaseScript;
    private DB2EntityProviderWorkaroundConfig _workarounds;
    private DB2EntityProviderCodeFirstConfig _codeFirstOptions;

    #endregion
    
    #region .ctor

    /// <summary>
    /// Private so that Instance is the only way to reach the configuration; every option group is
    /// created here, so the getters never return null.
    /// </summary>
    private DB2EntityProviderConfig()
      : base()
    {
      _sqlFormatting = new DB2EntityProviderSqlFormattingConfig();
      _queryOptions = new DB2EntityProviderQueryConfig();
      _dmlOptions = new DB2EntityProviderDmlConfig();
      _databaseScript = new DB2EntityProviderDatabaseScriptConfig();
      _workarounds = new DB2EntityProviderWorkaroundConfig();
      _codeFirstOptions = new DB2EntityProviderCodeFirstConfig();
    }

    /// <summary>
    /// Runs once per application domain; the instance is assigned before the configuration section
    /// is read.
    /// </summary>
    static DB2EntityProviderConfig()
    {
      _instance = new DB2EntityProviderConfig();

      // At design time the configuration file section is read only when
      // ConfigurationState.ShouldLoad() allows it; in every other mode it is always read.
      if (Common.Entity.ToolDetector.Tool != Common.Entity.ProviderMode.DesignTime || Common.Entity.ConfigurationState.ShouldLoad())
      {
        DB2EntityProviderConfigurationSection config = (DB2EntityProviderConfigurationSection)System.Configuration.ConfigurationManager.GetSection("Devart.Data.DB2.Entity");
      }
    }

    #endregion

    /// <summary>
    /// Getting a single instance of the class to optimize the code.
    /// </summary>
    public static DB2EntityProviderConfig Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// Provides access to SQL formatting options for the entity data provider.
    /// </summary>
    public DB2EntityProviderSqlFormattingConfig SqlFormatting
    {
      get { return _sqlFormatting; }
      // Setters are private, so callers change individual options inside the group rather than
      // replacing the group object.
      private set { _sqlFormatting = value; }
    }

    /// <summary>
    /// Provides access to options for query generation performed by the entity data provider.
    /// </summary>
    public DB2EntityProviderQueryConfig QueryOptions
    {
      get { return _queryOptions; }
      private set { _queryOptions = value; }
    }

    /// <summary>
    /// Provides access to options for DML generation performed by the entity data provider.
    /// </summary>
    public DB2EntityProviderDmlConfig DmlOptions
    {
      get { return _dmlOptions; }
      private set { _dmlOptions = value; }
    }

    /// <summary>
    /// Provides access to options for processing a database script in the entity data provider.
    /// </summary>
    public DB2EntityProviderDatabaseScriptConfig DatabaseScript
    {
      get { return _databaseScript; }
      private set { _databaseScript = value; }
    }

    /// <summary>
    /// Provides access to options for generation of query and DML workarounds in the entity data provider.
    /// </summary>
    public DB2EntityProviderWorkaroundConfig Workarounds
    {
      get { return _workarounds; }
      private set { _workarounds = value; }
    }

    /// <summary>
    /// Provides access to options for generation of code first database script in the entity data provider.
    /// </summary>
    public DB2EntityProviderCodeFirstConfig CodeFirstOptions
    {
      get { return _codeFirstOptions; }
      private set { _codeFirstOptions = value; }
    }
  }

  /// <summary>
  /// Provides access to options for processing a database script in the entity data provider.
  /// </summary>
  public class DB2EntityProviderDatabaseScriptConfig : Common.Entity.DbEntityProviderConfig
  {
    #region Class Data

    /// <summary>
    /// Each script option group is created in the constructor and cannot be replaced from outside,
    /// so these are never null.
    /// </summary>
    private DB2EntityProviderSchemaConfig _schema;
    private DB2EntityProviderForeignKeyConfig _foreignKey;
    private DB2EntityProviderTableConfig _table;
    private DB2EntityProviderColumnConfig _column;

    #endregion

    #region .ctor

    /// <summary>
    /// Internal so that only the provider configuration creates this group.
    /// </summary>
    internal DB2EntityProviderDatabaseScriptConfig()
      : base()
    {
      _schema = new DB2EntityProviderSchemaConfig();
      _foreignKey = new DB2EntityProviderForeignKeyConfig();
      _table = new DB2EntityProviderTableConfig();
      _column = new DB2EntityProviderColumnConfig();
    }

    #endregion

    /// <summary>
    /// Provides access to options for processing a schema in database script.
    /// </summary>
    public DB2EntityProviderSchemaConfig Schema
    {
      get { return _schema; }
      private set { _schema = value; }
    }

    /// <summary>
    /// Provides access to options for processing a foreign key in database script.
    /// </summary>
    public DB2EntityProviderForeignKeyConfig ForeignKey
    {
      get { return _foreignKey; }
      private set { _foreignKey = value; }
    }
    /// <summary>
    /// Provides access to options for processing a table in database script.
    /// </summary>
    public DB2EntityProviderTableConfig Table
    {
      get { return _table; }
      private set { _table = value; }
    }

    /// <summary>
    /// Provides access to options for processing a column in database script.
    /// </summary>
    public DB2EntityProviderColumnConfig Column
    {
      get { return _column; }
      private set { _column = value; }
    }
  }

  /// <summary>
  /// Provides access to options for processing a schema in database script.
  /// </summary>
  public class DB2EntityProviderSchemaConfig : Common.Entity.DbEntityProviderConfig
  {
    #region Class Data

    private string _authorization;

    #endregion

    #region .ctor

    internal DB2EntityProviderSchemaConfig()
      : base()
    {
      // Empty rather than null by default, so callers can read the value without a null check.
      _authorization = string.Empty;
    }

    #endregion

    /// <summary>
    /// Determines the behaviour applied when the database is deleted.
    /// </summary>
    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      // Not stored in this object: both get and set go to the shared common configuration, casting
      // between the DB2 enum and the common enum.
      get
      {
        return (DeleteDatabaseBehaviour)Common.Entity.EntityProviderConfig.GetDatabaseScript().GetSchema().GetDeleteDatabaseBehaviour();
      }
      set
      {
        Common.Entity.EntityProviderConfig.GetDatabaseScript().GetSchema().SetDeleteDatabaseBehaviour((Common.Entity.DeleteDatabaseBehaviour)value);
      }
    }

    /// <summary>
    /// Determines the authorization of the database schema.
    /// </summary>
    public string Authorization
    {
      get { return _authorization; }
      set { _authorization = value; }
    }
  }

  /// <summary>
  /// Provides access to options for processing a table in database script.
  /// </summary>
  public class DB2EntityProviderTableConfig : Common.Entity.DbEntityProviderConfig
  {
    #region Class Data

    private string _tableTablespace;
    private string _indexTablespace;
    private string _longTablespace;

    #endregion

    #region .ctor

    /// <summary>
    /// All three tablespace names start empty rather than null.
    /// </summary>
    internal DB2EntityProviderTableConfig()
      : base()
    {
      _tableTablespace = string.Empty;
      _indexTablespace = string.Empty;
      _longTablespace = string.Empty;
    }

    #endregion

    /// <summary>
    /// Determines the tablespace for the table data.
    /// </summary>
    public string TableTablespace
    {
      get { return _tableTablespace; }
      set { _tableTablespace = value; }
    }

    /// <summary>
    /// Determines the tablespace for the table indexes.
    /// </summary>
    public string IndexTablespace
    {
      get { return _indexTablespace; }
      set { _indexTablespace = value; }
    }

    /// <summary>
    /// Determines the tablespace for the long table data.
    /// </summary>
    public string LongTablespace
    {
      get { return _longTablespace; }
      set { _longTablespace = value; }
    }
  }
}
