// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// The connection: the DB2 connection string (Server=host:port; Database; UID/User ID; PWD/Password;
// CurrentSchema; Connect Timeout; Pooling) is turned into an Npgsql connection string. The server
// reports itself as a DB2 for Linux server whose version is PostgreSQL's own version number.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Transaction = System.Transactions.Transaction;
using TransactionInterop = System.Transactions.TransactionInterop;
using IDtcTransaction = System.Transactions.IDtcTransaction;
using Npgsql;

namespace IBM.Data.DB2
{
  public sealed class DB2Connection : DbConnection, ICloneable
  {
    private readonly NpgsqlConnection inner;
    private string connectionString = "";
    private string database = "";
    private string dataSource = "";
    private DB2Transaction transaction;

    public DB2Connection()
    {
      inner = new NpgsqlConnection();
      inner.StateChange += OnInnerStateChange;
      inner.Notice += OnInnerNotice;
    }

    public DB2Connection(string connectionString)
      : this()
    {
      ConnectionString = connectionString;
    }

    public event DB2InfoMessageEventHandler InfoMessage;

    internal NpgsqlConnection Inner
    {
      get { return inner; }
    }

    /// <summary>
    /// The local transaction that is running on the connection, if any.
    /// </summary>
    internal DB2Transaction ActiveTransaction
    {
      get
      {
        if (transaction != null && transaction.IsZombied)
          transaction = null;
        return transaction;
      }
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (inner.State != ConnectionState.Closed)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        string text = value ?? "";
        inner.ConnectionString = ToNpgsql(text, out database, out dataSource);
        connectionString = text;
      }
    }

    /// <summary>
    /// Translates the DB2 keywords to Npgsql ones; unknown keywords are rejected as the driver does.
    /// </summary>
    private static string ToNpgsql(string text, out string database, out string dataSource)
    {
      DbConnectionStringBuilder source = new DbConnectionStringBuilder();
      source.ConnectionString = text;
      NpgsqlConnectionStringBuilder target = new NpgsqlConnectionStringBuilder();
      target.Enlist = false;
      string host = null;
      int port = 0;
      foreach (string key in source.Keys)
      {
        string value = Convert.ToString(source[key], CultureInfo.InvariantCulture);
        switch (key.Replace(" ", "").ToLowerInvariant())
        {
          case "server":
          case "host":
          case "datasource":
          case "hostname":
            int colon = value.LastIndexOf(':');
            if (colon > 0)
            {
              port = int.Parse(value.Substring(colon + 1), CultureInfo.InvariantCulture);
              value = value.Substring(0, colon);
            }
            host = value;
            break;
          case "port":
            port = int.Parse(value, CultureInfo.InvariantCulture);
            break;
          case "database":
          case "db":
          case "initialcatalog":
            target.Database = value;
            break;
          case "uid":
          case "userid":
          case "user":
          case "username":
            target.Username = value;
            break;
          case "pwd":
          case "password":
            target.Password = value;
            break;
          case "currentschema":
            target.SearchPath = value;
            break;
          case "connecttimeout":
          case "connectiontimeout":
          case "timeout":
            target.Timeout = Math.Min(Math.Max(int.Parse(value, CultureInfo.InvariantCulture), 0), 1024);
            break;
          case "commandtimeout":
            target.CommandTimeout = int.Parse(value, CultureInfo.InvariantCulture);
            break;
          case "pooling":
            target.Pooling = ParseBool(value);
            break;
          case "minpoolsize":
            target.MinPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
            break;
          case "maxpoolsize":
            target.MaxPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
            break;
          case "persistsecurityinfo":
            target.PersistSecurityInfo = ParseBool(value);
            break;
          default:
            throw new ArgumentException("Invalid connection string keyword: " + key);
        }
      }
      if (host != null)
        target.Host = host;
      if (port > 0)
        target.Port = port;
      database = target.Database ?? "";
      dataSource = (host ?? "") + (port > 0 ? ":" + port.ToString(CultureInfo.InvariantCulture) : "");
      return target.ConnectionString;
    }

    private static bool ParseBool(string value)
    {
      string v = value.Trim().ToLowerInvariant();
      return v == "true" || v == "yes" || v == "1";
    }

    public override string Database
    {
      get { return inner.State == ConnectionState.Open ? inner.Database : database; }
    }

    public override string DataSource
    {
      get { return dataSource; }
    }

    /// <summary>
    /// The server is PostgreSQL; it is reported as DB2 for Linux so that the catalog (SYSCAT) is used.
    /// </summary>
    public string ServerType
    {
      get
      {
        CheckOpen();
        // This stub always returns this fixed string, whatever server it reaches, unlike the IBM
        // driver, which reports the type and platform of the server it is connected to.
        return "DB2/LINUXX8664";
      }
    }

    /// <summary>
    /// PostgreSQL's version in the DB2 form "vv.rr.mmmm", e.g. 15.4 gives "15.04.0000".
    /// </summary>
    public override string ServerVersion
    {
      get
      {
        CheckOpen();
        Version v = inner.PostgreSqlVersion;
        return string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}.{2:0000}", v.Major, Math.Max(v.Minor, 0), Math.Max(v.Build, 0));
      }
    }

    public override ConnectionState State
    {
      get { return inner.State == ConnectionState.Open ? ConnectionState.Open : inner.FullState == ConnectionState.Broken ? ConnectionState.Broken : inner.State; }
    }

    public override void Open()
    {
      try
      {
        inner.Open();
        DB2DataSourceEnumerator.Register(dataSource, inner.Database);
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
    }

    public override void Close()
    {
      if (transaction != null)
        transaction.Zombie();
      transaction = null;
      inner.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Close();
        inner.Dispose();
      }
      base.Dispose(disposing);
    }

    public override void ChangeDatabase(string databaseName)
    {
      // Npgsql reopens to change the database; DB2 switches in place, so the close and open it
      // makes on the way are not reported as state changes, unless the reopen fails and the
      // connection stays closed.
      changingDatabase = true;
      try
      {
        inner.ChangeDatabase(databaseName);
        database = databaseName;
      }
      catch (Exception e)
      {
        changingDatabase = false;
        if (inner.State == ConnectionState.Closed)
          OnInnerStateChange(inner, new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
      finally
      {
        changingDatabase = false;
      }
    }

    private bool changingDatabase;

    public new DB2Transaction BeginTransaction()
    {
      return BeginTransaction(IsolationLevel.Unspecified);
    }

    public new DB2Transaction BeginTransaction(IsolationLevel isolationLevel)
    {
      CheckOpen();
      if (ActiveTransaction != null)
        throw new InvalidOperationException("The connection already has a transaction.");
      try
      {
        IsolationLevel level = isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel;
        transaction = new DB2Transaction(this, inner.BeginTransaction(level), level);
        return transaction;
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return BeginTransaction(isolationLevel);
    }

    internal void TransactionEnded(DB2Transaction ended)
    {
      if (transaction == ended)
        transaction = null;
    }

    public override void EnlistTransaction(Transaction systemTransaction)
    {
      CheckOpen();
      try
      {
        inner.EnlistTransaction(systemTransaction);
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
    }

    /// <summary>
    /// The COM transaction is taken over as a System.Transactions transaction and enlisted.
    /// </summary>
    public void EnlistDistributedTransaction(System.EnterpriseServices.ITransaction distributedTransaction)
    {
      if (distributedTransaction == null)
        throw new ArgumentNullException("distributedTransaction");
      EnlistTransaction(TransactionInterop.GetTransactionFromDtcTransaction((IDtcTransaction)distributedTransaction));
    }

    public new DB2Command CreateCommand()
    {
      return new DB2Command(null, this);
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    public override DataTable GetSchema()
    {
      return GetSchema("MetaDataCollections", null);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    /// <summary>
    /// The driver's collections (SchemaCollections) from the SYSCAT views; DataSourceInformation and
    /// ReservedWords are Npgsql's, and DataTypes has the driver's columns (SQL_TYPE_NAME, PROVIDER_TYPE,
    /// FRAMEWORK_TYPE, COLUMN_SIZE, CREATE_PARAMS) derived from Npgsql's rows. An unknown collection throws
    /// ArgumentException.
    /// </summary>
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      CheckOpen();
      DataTable table;
      try
      {
        if (!SchemaCollections.IsNative(collectionName))
          return SchemaCollections.Get(inner, collectionName, restrictionValues);
        table = inner.GetSchema(collectionName, restrictionValues);
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
      if (string.Equals(collectionName, "DataTypes", StringComparison.OrdinalIgnoreCase))
      {
        // The driver's shape: its own columns and one row for each DB2 type that a type of the
        // server stands for (Npgsql's rows in server order, the first for each DB2 name).
        DataTable types = new DataTable("DataTypes");
        types.Columns.Add("SQL_TYPE_NAME", typeof(string));
        types.Columns.Add("PROVIDER_TYPE", typeof(int));
        types.Columns.Add("FRAMEWORK_TYPE", typeof(string));
        types.Columns.Add("COLUMN_SIZE", typeof(long));
        types.Columns.Add("CREATE_PARAMS", typeof(string));
        types.PrimaryKey = new[] { types.Columns["SQL_TYPE_NAME"] };
        foreach (DataRow row in table.Rows)
        {
          string pgName = Convert.ToString(row["TypeName"], CultureInfo.InvariantCulture);
          DB2Type type = TypeMap.FromPgName(pgName);
          string name = TypeMap.DB2Name(type, pgName);
          if (type != DB2Type.Invalid && types.Rows.Find(name) == null)
            types.Rows.Add(name, (int)type, TypeMap.ClrType(type).FullName, row["ColumnSize"], row["CreateParameters"]);
        }
        return types;
      }
      return table;
    }

    object ICloneable.Clone()
    {
      return new DB2Connection(connectionString);
    }

    internal void CheckOpen()
    {
      if (inner.State != ConnectionState.Open)
        throw new InvalidOperationException("The connection is not open.");
    }

    private void OnInnerStateChange(object sender, StateChangeEventArgs e)
    {
      if (changingDatabase)
        return;
      if (e.CurrentState == ConnectionState.Closed && transaction != null)
      {
        transaction.Zombie();
        transaction = null;
      }
      OnStateChange(e);
    }

    private void OnInnerNotice(object sender, NpgsqlNoticeEventArgs e)
    {
      DB2InfoMessageEventHandler handler = InfoMessage;
      if (handler != null)
        handler(this, new DB2InfoMessageEventArgs(e.Notice));
    }
  }
}
