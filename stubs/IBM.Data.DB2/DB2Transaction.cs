// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// A local transaction on an Npgsql transaction; savepoints use SAVEPOINT, ROLLBACK TO SAVEPOINT
// and RELEASE SAVEPOINT. After commit, rollback or a closed connection it is zombied.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace IBM.Data.DB2
{
  public sealed class DB2Transaction : DbTransaction
  {
    private DB2Connection connection;
    private readonly NpgsqlTransaction inner;
    private readonly IsolationLevel isolationLevel;

    internal DB2Transaction(DB2Connection connection, NpgsqlTransaction inner, IsolationLevel isolationLevel)
    {
      this.connection = connection;
      this.inner = inner;
      this.isolationLevel = isolationLevel;
    }

    public new DB2Connection Connection
    {
      get { return connection; }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
    }

    public override IsolationLevel IsolationLevel
    {
      get { return isolationLevel; }
    }

    /// <summary>
    /// True once the transaction has ended or its connection is gone.
    /// </summary>
    internal bool IsZombied
    {
      get { return connection == null || connection.Inner.State != ConnectionState.Open; }
    }

    internal void Zombie()
    {
      connection = null;
    }

    public override void Commit()
    {
      CheckActive();
      Run(delegate { inner.Commit(); });
      End();
    }

    public override void Rollback()
    {
      CheckActive();
      try
      {
        Run(delegate { inner.Rollback(); });
      }
      finally
      {
        End();
      }
    }

    public void Rollback(string savepointName)
    {
      CheckActive();
      Run(delegate { inner.Rollback(savepointName); });
    }

    public void SetSavepoint(string savepointName)
    {
      CheckActive();
      Run(delegate { inner.Save(savepointName); });
    }

    public void ReleaseSavepoint(string savepointName)
    {
      CheckActive();
      Run(delegate { inner.Release(savepointName); });
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && !IsZombied)
      {
        try
        {
          inner.Dispose();
        }
        finally
        {
          End();
        }
      }
      base.Dispose(disposing);
    }

    private void End()
    {
      if (connection != null)
        connection.TransactionEnded(this);
      connection = null;
    }

    private void CheckActive()
    {
      if (IsZombied)
        throw new InvalidOperationException("The transaction has completed; it is no longer usable.");
    }

    private static void Run(Action action)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
    }
  }
}
