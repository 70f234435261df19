/*
 * Groups the DB2 settings that shape generated database scripts into schema, foreign key, table
 * and column objects. All four are created in the constructor, so they are non-null from the
 * start. Their private setters keep them from being replaced outside this class.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
  public class DB2EntityProviderDatabaseScriptConfig : DbEntityProviderConfig
  {
    #region Fields

    private DB2EntityProviderSchemaConfig _schema;
    private DB2EntityProviderForeignKeyConfig _foreignKey;
    private DB2EntityProviderTableConfig _table;
    private DB2EntityProviderColumnConfig _column;

    #endregion

    #region Section Constructor

    /// <summary>
    /// Internal constructor, so code outside the assembly cannot create instances.
    /// </summary>
    internal DB2EntityProviderDatabaseScriptConfig() {
      _schema = new DB2EntityProviderSchemaConfig();
      _foreignKey = new DB2EntityProviderForeignKeyConfig();
      _table = new DB2EntityProviderTableConfig();
      _column = new DB2EntityProviderColumnConfig();
    }

    #endregion

    #region Properties

    public DB2EntityProviderSchemaConfig Schema
    {
      get { return _schema; }
      private set { _schema = value; }
    }

    public DB2EntityProviderForeignKeyConfig ForeignKey
    {
      get { return _foreignKey; }
      private set { _foreignKey = value; }
    }

    public DB2EntityProviderTableConfig Table
    {
      get { return _table; }
      private set { _table = value; }
    }

    public DB2EntityProviderColumnConfig Column
    {
      get { return _column; }
      private set { _column = value; }
    }

    #endregion
  }
}
