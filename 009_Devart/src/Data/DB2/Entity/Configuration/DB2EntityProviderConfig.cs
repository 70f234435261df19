/*
 * Exposes the DB2 entity provider settings as a process-wide singleton whose sub-objects group SQL
 * formatting, query, DML, database script, workaround and Code First options. The instance is
 * created by a static field initializer, which runs before the static constructor body. The
 * private constructor creates each group with its defaults. Group properties have private setters,
 * so callers change settings on the existing group objects rather than replacing them.
 */
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
  public class DB2EntityProviderConfig : DbEntityProviderConfig
  {
    #region Static Fields

    /// <summary>
    /// Created once at type initialization; Instance always returns this object.
    /// </summary>
    static DB2EntityProviderConfig _instance = new DB2EntityProviderConfig();

    #endregion

    #region Fields

    private DB2EntityProviderSqlFormattingConfig _sqlFormatting;
    private DB2EntityProviderQueryConfig _queryOptions;
    private DB2EntityProviderDmlConfig _dmlOptions;
    private DB2EntityProviderDatabaseScriptConfig _databaseScript;
    private DB2EntityProviderWorkaroundConfig _workarounds;
    private DB2EntityProviderCodeFirstConfig _codeFirstOptions;

    #endregion

    #region Section Constructor

    private DB2EntityProviderConfig() {
      _sqlFormatting = new DB2EntityProviderSqlFormattingConfig();
      _queryOptions = new DB2EntityProviderQueryConfig();
      _dmlOptions = new DB2EntityProviderDmlConfig();
      _databaseScript = new DB2EntityProviderDatabaseScriptConfig();
      _workarounds = new DB2EntityProviderWorkaroundConfig();
      _codeFirstOptions = new DB2EntityProviderCodeFirstConfig();
    }

    /// <summary>
    /// Reads the "Devart.Data.DB2.Entity" configuration section outside design time, and at design
    /// time only when the configuration feature flag is on.
    /// </summary>
    static DB2EntityProviderConfig() {
      // load configuration from app.config
      if (RuntimeEnvironment.GetCurrentKind() != RuntimeEnvironmentKind.DesignTime || FeatureFlags.IsConfigurationEnabled())
      {
        DB2EntityProviderConfigurationSection section = (DB2EntityProviderConfigurationSection)ConfigurationManager.GetSection("Devart.Data.DB2.Entity");
      }
    }

    #endregion

    #region Properties

    public static DB2EntityProviderConfig Instance {
      get { return _instance; }
    }

    public DB2EntityProviderSqlFormattingConfig SqlFormatting {
      get { return _sqlFormatting; }
      private set { _sqlFormatting = value; }
    }

    public DB2EntityProviderQueryConfig QueryOptions {
      get { return _queryOptions; }
      private set { _queryOptions = value; }
    }

    public DB2EntityProviderDmlConfig DmlOptions {
      get { return _dmlOptions; }
      private set { _dmlOptions = value; }
    }

    public DB2EntityProviderDatabaseScriptConfig DatabaseScript {
      get { return _databaseScript; }
      private set { _databaseScript = value; }
    }

    public DB2EntityProviderWorkaroundConfig Workarounds {
      get { return _workarounds; }
      private set { _workarounds = value; }
    }

    public DB2EntityProviderCodeFirstConfig CodeFirstOptions
    {
      get { return _codeFirstOptions; }
      private set { _codeFirstOptions = value; }
    }

    #endregion
  }}
