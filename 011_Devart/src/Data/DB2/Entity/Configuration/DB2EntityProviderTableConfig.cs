namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Provides access to the Entity Provider customizations for DB2 database script:
  /// TableTablespace, IndexTablespace, LongTablespace.
  /// </summary>
  public class DB2EntityProviderTableConfig : global::Devart.Common.Entity.DbEntityProviderConfig
  {
    private string tableTablespace;
    private string indexTablespace;
    private string longTablespace;

    /// <summary>
    /// Empty strings mean no tablespace has been chosen; they are not null, so callers can test
    /// with the length.
    /// </summary>
    internal DB2EntityProviderTableConfig()
    {
      // Each tablespace has a separate setting because table data, indexes and long columns can be
      // placed in different spaces.
      this.TableTablespace = string.Empty;
      this.IndexTablespace = string.Empty;
      this.LongTablespace = string.Empty;
    }

    /// <summary>
    /// TableTablespace is a database creation option.  This property is used as the name of the table space where the table is to reside.
    /// </summary>
    public string TableTablespace
    {
      get
      {
        return this.tableTablespace;
      }
      set
      {
        this.tableTablespace = value;
      }
    }

    /// <summary>
    /// IndexTablespace is a database creation option. This property is used as the name of the index table space.
    /// </summary>
    public string IndexTablespace
    {
      get
      {
        return this.indexTablespace;
      }
      set
      {
        this.indexTablespace = value;
      }
    }

    /// <summary>
    /// LongTablespace is a database creation option.  This property is used as the name of the table space where the LONG VARCHAR, LOB, and XML table columns defined for the table are to reside.
    /// </summary>
    public string LongTablespace
    {
      get
      {
        return this.longTablespace;
      }
      set
      {
        this.longTablespace = value;
      }
    }
  }
}
