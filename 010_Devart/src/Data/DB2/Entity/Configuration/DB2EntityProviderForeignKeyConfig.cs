/*
 * Foreign key options of the database script; both flags are kept in the shared script options.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Provides access to options for processing a foreign key in database script.
  /// </summary>
  public class DB2EntityProviderForeignKeyConfig : Common.Entity.DbEntityProviderConfig
  {
    internal DB2EntityProviderForeignKeyConfig()
      : base()
    {
    }

    /// <summary>
    /// Determines whether foreign keys are created.
    /// </summary>
    public bool Enabled
    {
      get { return Common.Entity.EntityProviderConfig.GetDatabaseScript().GetForeignKey().GetQuoteNames(); }
      set { Common.Entity.EntityProviderConfig.GetDatabaseScript().GetForeignKey().SetQuoteNames(value); }
    }

    /// <summary>
    /// Determines whether an index is created for the foreign key columns.
    /// </summary>
    public bool IndexCreation
    {
      get { return Common.Entity.EntityProviderConfig.GetDatabaseScript().GetForeignKey().GetEmitSchemaNames(); }
      set { Common.Entity.EntityProviderConfig.GetDatabaseScript().GetForeignKey().SetEmitSchemaNames(value); }
    }
  }
}
