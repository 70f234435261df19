/*
 * Holds a schema name, a text value and a major and minor version, all fixed at construction, and
 * exposes them read-only.
 */
using System.Data.Common;

namespace Devart.Data.DB2
{
  internal class ProviderInfo
  {
    private string schemaName;
    private int databaseMinorVersion;
    private string columnsFilter;
    private int databaseMajorVersion;

    internal ProviderInfo(string schemaName, string columnsFilter, int databaseMajorVersion, int databaseMinorVersion)
    {
      this.schemaName = schemaName;
      this.columnsFilter = columnsFilter;
      this.databaseMajorVersion = databaseMajorVersion;
      this.databaseMinorVersion = databaseMinorVersion;
    }

    public string Name
    {
      get { return schemaName; }
    }

    public int MinorVersion
    {
      get { return databaseMinorVersion; }
    }

    /// <summary>
    /// Description and State both return the same stored text, which is the constructor's
    /// columnsFilter argument.
    /// </summary>
    public string Description
    {
      get { return columnsFilter; }
    }

    /// <summary>
    /// The SQLSTATE of an error, which an error entry keeps as its description.
    /// </summary>
    internal string State
    {
      get { return columnsFilter; }
    }

    public string ProductName
    {
      get { return "Devart dotConnect for DB2"; }
    }

    public int MajorVersion
    {
      get { return databaseMajorVersion; }
    }

    public override string ToString()
    {
      // The result is the namespace-qualified type name, then a colon and the schema name.
      return typeof(ProviderInfo).ToString() + ": " + schemaName;
    }
  }
}
