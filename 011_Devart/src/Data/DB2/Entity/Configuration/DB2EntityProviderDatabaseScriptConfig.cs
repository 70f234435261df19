/*
 * Groups the DB2 database script settings into four sub-configurations: schema, foreign key, table
 * and column. The internal constructor creates each group with its defaults. The property setters
 * are private, so callers can change a group's settings but cannot replace the group, and no group
 * is null after construction.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// Provides access to the Entity Provider customizations for DB2 database script:
  /// Schema, ForeignKey, Table, Column.
  /// </summary>
  public class DB2EntityProviderDatabaseScriptConfig : global::Devart.Common.Entity.DbEntityProviderConfig
  {
    private DB2EntityProviderSchemaConfig schema;
    private DB2EntityProviderForeignKeyConfig foreignKey;
    private DB2EntityProviderTableConfig table;
    private DB2EntityProviderColumnConfig column;

    /// <summary>
    /// Internal, so code outside the assembly obtains an instance rather than creating one. Each
    /// group starts with its own defaults; for example, the table group's three tablespace names
    /// start as empty strings.
    /// </summary>
    internal DB2EntityProviderDatabaseScriptConfig()
    {
      this.Schema = new DB2EntityProviderSchemaConfig();
      this.ForeignKey = new DB2EntityProviderForeignKeyConfig();
      this.Table = new DB2EntityProviderTableConfig();
      this.Column = new DB2EntityProviderColumnConfig();
    }

    /// <summary>DB2EntityProviderSchemaConfig instance.</summary>
    public DB2EntityProviderSchemaConfig Schema
    {
      get
      {
        return this.schema;
      }
      private set
      {
        this.schema = value;
      }
    }

    /// <summary>DB2EntityProviderForeignKeyConfig instance.</summary>
    public DB2EntityProviderForeignKeyConfig ForeignKey
    {
      get
      {
        return this.foreignKey;
      }
      private set
      {
        this.foreignKey = value;
      }
    }

    /// <summary>DB2EntityProviderTableConfig instance.</summary>
    public DB2EntityProviderTableConfig Table
    {
      get
      {
        return this.table;
      }
      private set
      {
        this.table = value;
      }
    }

    /// <summary>DB2EntityProviderColumnConfig instance.</summary>
    public DB2EntityProviderColumnConfig Column
    {
      get
      {
        return this.column;
      }
      private set
      {
        this.column = value;
      }
    }
  }
}
