/*
 * One connection of the extended membership and role providers: opens it on demand, runs their
 * parameterized statements through it, and lets the database-specific subclass check tables and
 * list columns in its schema. Disposing closes the connection.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Web.Providers
{
  public abstract class DbDatabaseManager : IDisposable
  {
    protected readonly string connectionString;
    protected readonly DbConnectionStringBuilder stringBuilder;
    private readonly DbProviderCommands commands;
    private DbConnection connection;

    protected DbDatabaseManager(string connectionString)
    {
      this.connectionString = connectionString;
      stringBuilder = providerFactory.CreateConnectionStringBuilder() ?? new KeywordsBuilder();
      stringBuilder.ConnectionString = connectionString;
      commands = new DbProviderCommands(providerFactory.CreateConnection, GetParameterPlaceHolder, FormatParameterName, ApplyParameterInfo, ReadField);
    }

    /// <summary>
    /// A builder that gives null for keywords the connection string does not contain.
    /// </summary>
    private sealed class KeywordsBuilder : DbConnectionStringBuilder
    {
      public override object this[string keyword]
      {
        get
        {
          object value;
          return TryGetValue(keyword, out value) ? value : null;
        }
        set { base[keyword] = value; }
      }
    }

    public DbConnection Connection
    {
      get
      {
        if (connection == null)
        {
          connection = providerFactory.CreateConnection();
          connection.ConnectionString = connectionString;
        }
        return connection;
      }
    }

    public void OpenConnectionIfNeeded()
    {
      if (Connection.State != ConnectionState.Open)
        Connection.Open();
    }

    internal DbProviderCommands Commands
    {
      get { return commands; }
    }

    internal int ExecuteNonQuery(string sql, params DbProviderParameter[] parameters)
    {
      OpenConnectionIfNeeded();
      return commands.ExecuteNonQuery(Connection, null, sql, parameters);
    }

    internal object ExecuteScalar(string sql, params DbProviderParameter[] parameters)
    {
      OpenConnectionIfNeeded();
      return commands.ExecuteScalar(Connection, null, sql, parameters);
    }

    internal DbDataReader ExecuteReader(string sql, params DbProviderParameter[] parameters)
    {
      OpenConnectionIfNeeded();
      return commands.ExecuteReader(Connection, null, sql, parameters);
    }

    /// <summary>
    /// Runs the CREATE statement only when the table is not found.
    /// </summary>
    internal void CreateTableIfNeeded(string tableName, string sql)
    {
      if (!CheckTableExist(tableName))
        ExecuteNonQuery(sql);
    }

    public void Dispose()
    {
      if (connection != null)
      {
        connection.Close();
        connection = null;
      }
    }

    public abstract string SchemaName { get; }
    public abstract object ReadField(IDataReader reader, int i, DbType dbType);
    protected abstract DbProviderFactory providerFactory { get; }
    protected abstract string GetParameterPlaceHolder();
    protected abstract string FormatParameterName(string name);
    protected abstract void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value);
    internal abstract bool CheckTableExist(string tableName);
    internal abstract DataTable GetColumns(string tableName);
  }
}
