// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// Errors and notices: a PostgreSQL error (or a failure to reach the server) becomes a DB2Exception
// whose single DB2Error carries the server's message and SQLSTATE (DB2's, where the two differ);
// NativeError is a DB2-style SQLCODE picked from the SQLSTATE. PostgreSQL notices become
// DB2InfoMessageEventArgs.
using System;
using System.Collections;
using System.Data.Common;
using Npgsql;

namespace IBM.Data.DB2
{
  public sealed class DB2Error
  {
    internal DB2Error(string message, string sqlState, int nativeError, string source)
    {
      Message = message;
      SQLState = sqlState;
      NativeError = nativeError;
      Source = source;
      RowNumber = -1;
    }

    public string Message { get; private set; }
    public string SQLState { get; private set; }
    public int NativeError { get; private set; }
    public string Source { get; private set; }
    public int RowNumber { get; internal set; }

    public override string ToString()
    {
      return Message;
    }
  }

  public sealed class DB2ErrorCollection : IEnumerable
  {
    private readonly ArrayList list = new ArrayList();

    internal void Add(DB2Error error)
    {
      list.Add(error);
    }

    public int Count
    {
      get { return list.Count; }
    }

    public DB2Error this[int index]
    {
      get { return (DB2Error)list[index]; }
    }

    public IEnumerator GetEnumerator()
    {
      return list.GetEnumerator();
    }
  }

  [Serializable]
  public class DB2Exception : DbException
  {
    private readonly DB2ErrorCollection errors = new DB2ErrorCollection();

    internal DB2Exception(string message, string sqlState, int nativeError, Exception inner)
      : base(message, inner)
    {
      errors.Add(new DB2Error(message, sqlState, nativeError, "IBM.Data.DB2"));
      HResult = nativeError;
    }

    public DB2ErrorCollection Errors
    {
      get { return errors; }
    }

    public override int ErrorCode
    {
      get { return errors.Count > 0 ? errors[0].NativeError : 0; }
    }

    /// <summary>
    /// Turns an Npgsql failure into the driver's exception; other exceptions are returned as is.
    /// </summary>
    internal static Exception From(Exception e)
    {
      if (e is DB2Exception)
        return e;
      PostgresException pe = e as PostgresException;
      if (pe != null)
      {
        string sqlState = Db2SqlState(pe.SqlState);
        return new DB2Exception("ERROR [" + sqlState + "] " + pe.MessageText, sqlState, SqlCode(pe.SqlState), pe);
      }
      NpgsqlException ne = e as NpgsqlException;
      if (ne != null && (ne.IsTransient || ne.InnerException is System.IO.IOException
        || ne.InnerException is System.Net.Sockets.SocketException || ne.InnerException is TimeoutException))
        return new DB2Exception("ERROR [08001] " + ne.Message, "08001", -30081, ne);
      if (ne != null)
        return new DB2Exception("ERROR [HY010] " + ne.Message, "HY010", -1, ne);
      if (e is TimeoutException || e is System.Net.Sockets.SocketException)
        return new DB2Exception("ERROR [08001] " + e.Message, "08001", -30081, e);
      return e;
    }

    /// <summary>
    /// DB2's SQLSTATE where PostgreSQL's differs: an undefined table or schema is DB2's undefined
    /// object (42704).
    /// </summary>
    internal static string Db2SqlState(string sqlState)
    {
      return sqlState == "42P01" || sqlState == "3F000" ? "42704" : sqlState;
    }

    /// <summary>
    /// The DB2 SQLCODE of the same meaning as a PostgreSQL SQLSTATE; -1 when there is none.
    /// </summary>
    internal static int SqlCode(string sqlState)
    {
      if (string.IsNullOrEmpty(sqlState))
        return -1;
      switch (sqlState)
      {
        case "42P01": return -204;   // undefined table
        case "3F000": return -204;   // undefined schema
        case "42703": return -206;   // undefined column
        case "42883": return -440;   // undefined routine
        case "42601": return -104;   // syntax error
        case "42P07": return -601;   // duplicate object
        case "42710": return -601;
        case "23505": return -803;   // unique violation
        case "23502": return -407;   // not null violation
        case "23503": return -530;   // foreign key violation
        case "23514": return -545;   // check violation
        case "22001": return -433;   // value too long
        case "22003": return -413;   // numeric overflow
        case "22012": return -802;   // division by zero
        case "22P02": return -420;   // invalid text representation
        case "22007": return -180;   // invalid datetime format
        case "22008": return -181;   // datetime out of range
        case "40001": return -911;   // serialization failure
        case "40P01": return -911;   // deadlock
        case "57014": return -952;   // query canceled
        case "25P02": return -1476;  // transaction aborted
        case "28P01": return -30082; // authentication failed
        case "28000": return -30082;
        case "3D000": return -1013;  // unknown database
        case "42501": return -551;   // insufficient privilege
      }
      if (sqlState.StartsWith("08", StringComparison.Ordinal))
        return -30081;
      if (sqlState.StartsWith("01", StringComparison.Ordinal) || sqlState.StartsWith("00", StringComparison.Ordinal))
        return 0;
      return -1;
    }
  }

  /// <summary>
  /// Raised by Value of a null DB2Types structure.
  /// </summary>
  [Serializable]
  public sealed class DB2NullValueException : DB2Exception
  {
    internal DB2NullValueException()
      : base("ERROR [22002] The value is null.", "22002", -305, null)
    {
    }
  }

  public sealed class DB2InfoMessageEventArgs : EventArgs
  {
    private readonly DB2ErrorCollection errors = new DB2ErrorCollection();

    internal DB2InfoMessageEventArgs(PostgresNotice notice)
    {
      Message = notice.MessageText;
      errors.Add(new DB2Error(notice.MessageText, notice.SqlState, DB2Exception.SqlCode(notice.SqlState), "IBM.Data.DB2"));
    }

    public DB2ErrorCollection Errors
    {
      get { return errors; }
    }

    public string Message { get; private set; }
  }

  public delegate void DB2InfoMessageEventHandler(object sender, DB2InfoMessageEventArgs e);
}
