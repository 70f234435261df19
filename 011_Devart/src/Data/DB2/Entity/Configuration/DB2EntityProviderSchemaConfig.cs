using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Provides access to the Entity Provider customizations for DB2 database script:
  /// DeleteDatabaseBehaviour, Authorization.
  /// </summary>
  public class DB2EntityProviderSchemaConfig : global::Devart.Common.Entity.DbEntityProviderConfig
  {
    private string authorization;

    internal DB2EntityProviderSchemaConfig()
    {
      // An empty string, not null, is the default, so callers can test the length without a null
      // check.
      this.Authorization = string.Empty;
    }

    /// <summary>DeleteDatabaseBehaviour is a database creation option.</summary>
    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      // The value is held in the shared function registry rather than in this object, so every
      // instance reads and writes the same setting.
      get
      {
        return (DeleteDatabaseBehaviour) ProviderRegistry.GetDatabaseCreatorOptions().GetDeleteOptions().GetDeleteBehaviour();
      }
      set
      {
        ProviderRegistry.GetDatabaseCreatorOptions().GetDeleteOptions().SetDeleteBehaviour((global::Devart.Common.Entity.DeleteDatabaseBehaviour) value);
      }
    }

    /// <summary>
    /// Authorization is a database creation option. This property is used as AUTHORIZATION in the CREATE DATABASE command.
    /// </summary>
    public string Authorization
    {
      get
      {
        return this.authorization;
      }
      set
      {
        this.authorization = value;
      }
    }
  }
}
