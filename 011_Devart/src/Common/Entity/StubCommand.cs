/*
 * A command that is never bound to a connection. It keeps command text, parameters, a connection
 * and a transaction, and reports one affected row from ExecuteNonQuery. It throws
 * NotSupportedException from every path that would create parameters, derive them or read data.
 * The static constructor builds a single shared instance, handed out through GetInstance. Clone
 * makes an independent copy that carries the text and cloned parameters.
 */
using System;
using System.Data.Common;

namespace Devart.Common.Entity
{
  internal class StubCommand : DbCommandBase, ICloneable
  {
    public StubCommand()
    {
      this.parameters = new DbParameterList();
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return (DbParameterCollection) this.parameters;
      }
    }

    public override int ExecuteNonQuery()
    {
      // Nothing is sent anywhere; the count is fixed at 1 whatever the text or parameters.
      return 1;
    }

    /// <summary>
    /// The stub holds parameters that callers add; it makes none of its own.
    /// </summary>
    protected override DbParameter CreateDbParameter()
    {
      throw new NotSupportedException("The command is not bound to a connection.");
    }

    protected override IDisposable BeginExecution(bool forExecuteScalar, int rowset, int bindSize)
    {
      throw new NotSupportedException("The command is not bound to a connection.");
    }

    protected override DbDataReader RunReader(System.Data.CommandBehavior behavior, IDisposable executer, int startRecord, int maxRecords)
    {
      throw new NotSupportedException("The command is not bound to a connection.");
    }

    /// <summary>
    /// This is left empty, so setting the command text neither adds nor removes parameters.
    /// </summary>
    protected override void ParseParameters(string value)
    {
    }

    protected override void ClearParameterList()
    {
      this.parameters.Clear();
    }

    protected override void DeriveStoredProcParameters(string rawCommandText)
    {
      throw new NotSupportedException("The command is not bound to a connection.");
    }

    protected override IProvider GetSessionHandle()
    {
      return null;
    }

    public override void Cancel()
    {
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return this.connection;
      }
      set
      {
        this.connection = value;
      }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return this.transaction;
      }
      set
      {
        this.transaction = value;
      }
    }

    /// <summary>
    /// Only the text and parameters are copied, so the clone has no connection or transaction. Each
    /// parameter must implement ICloneable or the cast throws InvalidCastException. As a result,
    /// the clone never shares parameter objects with the source.
    /// </summary>
    public object Clone()
    {
      StubCommand clone = new StubCommand();
      clone.CommandText = this.CommandText;
      foreach (DbParameter parameter in (DbParameterCollection) this.GetParameters())
        clone.GetParameters().Add(((ICloneable) parameter).Clone());
      return (object) clone;
    }

    public DbParameterList GetParameters()
    {
      return this.parameters;
    }

    internal static StubCommand GetInstance()
    {
      return StubCommand.instance;
    }

    private static void SetInstance(StubCommand value)
    {
      StubCommand.instance = value;
    }

    /// <summary>
    /// Runs once, before the type's first use, so GetInstance always returns the same instance.
    /// </summary>
    static StubCommand()
    {
      StubCommand.SetInstance(new StubCommand());
    }

    private DbParameterList parameters;
    private static StubCommand instance;
    private DbConnection connection;
    private DbTransaction transaction;
  }
}
