/*
 * Holds the tablespace names for DB2 table scripts: one for table data, one for indexes and one
 * for long data. Each starts as an empty string rather than null, and all three are plain
 * read-write properties.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
  public class DB2EntityProviderTableConfig : DbEntityProviderConfig
  {
    #region Section Constructor

    internal DB2EntityProviderTableConfig() {
      TableTablespace = string.Empty;
      IndexTablespace = string.Empty;
      LongTablespace = string.Empty;
    }

    #endregion

    #region Properties

    string _tableTablespace;
    public string TableTablespace {
      get { return _tableTablespace; }
      set { _tableTablespace = value; }
    }

    string _indexTablespace;
    public string IndexTablespace {
      get { return _indexTablespace; }
      set { _indexTablespace = value; }
    }

    string _longTablespace;
    public string LongTablespace {
      get { return _longTablespace; }
      set { _longTablespace = value; }
    }
    #endregion
  }
}
