/*
 * Holds DB2 schema script settings: an authorization string that starts empty, and a
 * delete-database behaviour that is stored in the shared provider validator's schema settings
 * rather than in this object.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
  public class DB2EntityProviderSchemaConfig : DbEntityProviderConfig
  {
    #region Section Constructor
    
    internal DB2EntityProviderSchemaConfig() {
      Authorization = string.Empty;
    }

    #endregion

    /// <summary>
    /// Casts between the DB2 and common DeleteDatabaseBehaviour enum types on each get and set.
    /// </summary>
    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      get { return (DeleteDatabaseBehaviour) ProviderServices.Validator().Schema().GetDeleteDatabaseBehaviour(); }
      set { ProviderServices.Validator().Schema().SetDeleteDatabaseBehaviour((Devart.Common.Entity.DeleteDatabaseBehaviour) value); }
    }

    string _authorization;
    public string Authorization {
      get { return _authorization; }
      set { _authorization = value; }
    }
  }
}
