/*
 * Single shared holder of the DB2 entity provider settings, grouped into six sub-configuration
 * objects. The static constructor first builds the one instance, and the private constructor fills
 * every group with a fresh default object. It then reads the "Devart.Data.DB2.Entity" section of
 * the application configuration, unless the host check says to skip it. The instance is assigned
 * before the section is read, so Instance returns a filled object whether or not a file was read.
 * Each group property has a private setter, so callers cannot swap a group, only change the
 * settings inside it.
 */
using System.Configuration;

namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Provides access to the Entity Provider customizations for DB2:
  /// SqlFormatting, QueryOptions, DmlOptions, DatabaseScript, Workarounds, CodeFirstOptions.
  /// </summary>
  public class DB2EntityProviderConfig : global::Devart.Common.Entity.DbEntityProviderConfig
  {
    /// <summary>
    /// Assigned only in the static constructor; Instance returns this same object every time.
    /// </summary>
    private static DB2EntityProviderConfig instance;
    private DB2EntityProviderSqlFormattingConfig sqlFormatting;
    private DB2EntityProviderQueryConfig queryOptions;
    private DB2EntityProviderDmlConfig dmlOptions;
    private DB2EntityProviderDatabaseScriptConfig databaseScript;
    private DB2EntityProviderWorkaroundConfig workarounds;
    private DB2EntityProviderCodeFirstConfig codeFirstOptions;

    /// <summary>
    /// Private, so only this class can create an instance, and every group is non-null once the
    /// constructor ends.
    /// </summary>
    private DB2EntityProviderConfig()
    {
      this.SqlFormatting = new DB2EntityProviderSqlFormattingConfig();
      this.QueryOptions = new DB2EntityProviderQueryConfig();
      this.DmlOptions = new DB2EntityProviderDmlConfig();
      this.DatabaseScript = new DB2EntityProviderDatabaseScriptConfig();
      this.Workarounds = new DB2EntityProviderWorkaroundConfig();
      this.CodeFirstOptions = new DB2EntityProviderCodeFirstConfig();
    }

    /// <summary>
    /// Runs once, before the type is first used, so every caller sees the same instance.
    /// </summary>
    static DB2EntityProviderConfig()
    {
      DB2EntityProviderConfig.instance = new DB2EntityProviderConfig();
      // Skips reading the configuration only when the host matches ConfigDefaults.DotNet and
      // Db2ServerInfo reports no configuration file. Any other host, or that host with a file,
      // goes on to GetSection.
      if (global::Devart.Common.Entity.HostDetector.Current == global::Devart.Common.Entity.ConfigDefaults.DotNet && !global::Devart.Common.Entity.Db2ServerInfo.HasConfigurationFile())
        return;
      // Reading the section copies the values of its elements into the instance (each element's
      // PostDeserialize); attributes that the file leaves out keep the instance's values.
      DB2EntityProviderConfigurationSection configurationSection = (DB2EntityProviderConfigurationSection) ConfigurationManager.GetSection("Devart.Data.DB2.Entity");
    }

    /// <summary>Current configuration instance.</summary>
    public static DB2EntityProviderConfig Instance
    {
      get
      {
        return DB2EntityProviderConfig.instance;
      }
    }

    /// <summary>DB2EntityProviderSqlFormattingConfig instance.</summary>
    public DB2EntityProviderSqlFormattingConfig SqlFormatting
    {
      get
      {
        return this.sqlFormatting;
      }
      private set
      {
        this.sqlFormatting = value;
      }
    }

    /// <summary>DB2EntityProviderQueryConfig instance.</summary>
    public DB2EntityProviderQueryConfig QueryOptions
    {
      get
      {
        return this.queryOptions;
      }
      private set
      {
        this.queryOptions = value;
      }
    }

    /// <summary>DB2EntityProviderDmlConfig instance.</summary>
    public DB2EntityProviderDmlConfig DmlOptions
    {
      get
      {
        return this.dmlOptions;
      }
      private set
      {
        this.dmlOptions = value;
      }
    }

    /// <summary>DB2EntityProviderDatabaseScriptConfig instance.</summary>
    public DB2EntityProviderDatabaseScriptConfig DatabaseScript
    {
      get
      {
        return this.databaseScript;
      }
      private set
      {
        this.databaseScript = value;
      }
    }

    /// <summary>DB2EntityProviderWorkaroundConfig instance.</summary>
    public DB2EntityProviderWorkaroundConfig Workarounds
    {
      get
      {
        return this.workarounds;
      }
      private set
      {
        this.workarounds = value;
      }
    }

    /// <summary>DB2EntityProviderCodeFirstConfig instance.</summary>
    public DB2EntityProviderCodeFirstConfig CodeFirstOptions
    {
      get
      {
        return this.codeFirstOptions;
      }
      private set
      {
        this.codeFirstOptions = value;
      }
    }
  }
}
