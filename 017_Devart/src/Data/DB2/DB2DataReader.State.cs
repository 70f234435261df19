/*
 * State of DB2DataReader: the wrapped driver reader, the statement that produced it, the owning
 * connection and the read-state flags, plus the command that created the reader. IEnumerable is
 * listed here because the reader re-implements its GetEnumerator over the driver reader.
 */
namespace Devart.Data.DB2
{
  public partial class DB2DataReader : System.Collections.IEnumerable
  {
    private IBM.Data.DB2.DB2DataReader _innerDataReader;
    private DB2Statement _statement;
    private DB2Connection _connection;
    /// <summary>
    /// True when closing the reader also closes the connection (CommandBehavior.CloseConnection).
    /// </summary>
    private bool _internalConnection;
    private bool _disposed;
    /// <summary>
    /// The result of the last Read2: true while a row is current.
    /// </summary>
    private bool _isNull;
    private bool _isNullInited;

    /// <summary>
    /// Gets the command that created this reader; null once the reader is closed.
    /// </summary>
    public DB2Command Command
    {
      get { return GetCommandAdapter(); }
    }

    /// <summary>
    /// Reads the current row's value of the named column.
    /// </summary>
    internal object GetValueByName(string name)
    {
      return GetValue(GetOrdinal(name));
    }

    public string GetString(string name)
    {
      return GetString(GetOrdinal(name));
    }

    public int GetInt32(string name)
    {
      return GetInt32(GetOrdinal(name));
    }

    public bool IsDBNull(string name)
    {
      return IsDBNull(GetOrdinal(name));
    }
  }
}
