/*
 * Builds and runs the parameterized commands of the ASP.NET provider bases. SQL text names its
 * parameters as {0}Name, where {0} becomes the provider's parameter placeholder; each parameter is
 * named and typed by the provider's own callbacks, and fields are read back through its ReadField.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Web.Providers
{
  internal delegate void ApplyParameterInfoHandler(DbParameter parameter, DbType dbType, object value);
  internal delegate object ReadFieldHandler(IDataReader reader, int i, DbType dbType);

  /// <summary>
  /// One parameter value with the DbType that the provider's ApplyParameterInfo maps.
  /// </summary>
  internal struct DbProviderParameter
  {
    public readonly string Name;
    public readonly DbType DbType;
    public readonly object Value;

    public DbProviderParameter(string name, DbType dbType, object value)
    {
      Name = name;
      DbType = dbType;
      Value = value;
    }
  }

  internal sealed class DbProviderCommands
  {
    private readonly Func<DbConnection> createConnection;
    private readonly Func<string> getPlaceHolder;
    private readonly Func<string, string> formatParameterName;
    private readonly ApplyParameterInfoHandler applyParameterInfo;
    private readonly ReadFieldHandler readField;

    public DbProviderCommands(Func<DbConnection> createConnection, Func<string> getPlaceHolder, Func<string, string> formatParameterName,
      ApplyParameterInfoHandler applyParameterInfo, ReadFieldHandler readField)
    {
      this.createConnection = createConnection;
      this.getPlaceHolder = getPlaceHolder;
      this.formatParameterName = formatParameterName;
      this.applyParameterInfo = applyParameterInfo;
      this.readField = readField;
    }

    public static DbProviderParameter P(string name, DbType dbType, object value)
    {
      return new DbProviderParameter(name, dbType, value);
    }

    /// <summary>
    /// Opens a new connection from the provider's CreateConnection; the caller closes it.
    /// </summary>
    public DbConnection OpenConnection(string connectionString)
    {
      DbConnection connection = createConnection();
      connection.ConnectionString = connectionString;
      connection.Open();
      return connection;
    }

    public DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, string sql, params DbProviderParameter[] parameters)
    {
      DbCommand command = connection.CreateCommand();
      command.Connection = connection;
      command.Transaction = transaction;
      command.CommandText = string.Format(sql, getPlaceHolder());

      foreach (DbProviderParameter p in parameters)
      {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = formatParameterName(p.Name);
        applyParameterInfo(parameter, p.DbType, p.Value);
        // Providers may leave Value unset for null; the server needs DBNull then.
        if (parameter.Value == null)
          parameter.Value = DBNull.Value;
        command.Parameters.Add(parameter);
      }

      return command;
    }

    public int ExecuteNonQuery(DbConnection connection, DbTransaction transaction, string sql, params DbProviderParameter[] parameters)
    {
      using (DbCommand command = CreateCommand(connection, transaction, sql, parameters))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns null for no row and for a DBNull value.
    /// </summary>
    public object ExecuteScalar(DbConnection connection, DbTransaction transaction, string sql, params DbProviderParameter[] parameters)
    {
      using (DbCommand command = CreateCommand(connection, transaction, sql, parameters))
      {
        object value = command.ExecuteScalar();
        return value == DBNull.Value ? null : value;
      }
    }

    public DbDataReader ExecuteReader(DbConnection connection, DbTransaction transaction, string sql, params DbProviderParameter[] parameters)
    {
      using (DbCommand command = CreateCommand(connection, transaction, sql, parameters))
        return command.ExecuteReader();
    }

    /// <summary>
    /// Null columns give null without reaching the provider's ReadField, whose Guid parsing
    /// would throw on them.
    /// </summary>
    public object Read(IDataReader reader, int i, DbType dbType)
    {
      if (reader.IsDBNull(i))
        return null;
      return readField(reader, i, dbType);
    }

    public string ReadString(IDataReader reader, int i)
    {
      object value = Read(reader, i, DbType.String);
      return value == null ? null : Convert.ToString(value).TrimEnd();
    }

    public Guid ReadGuid(IDataReader reader, int i)
    {
      object value = Read(reader, i, DbType.Guid);
      return value == null ? Guid.Empty : (value is Guid ? (Guid)value : new Guid(Convert.ToString(value)));
    }

    public bool ReadBoolean(IDataReader reader, int i)
    {
      object value = Read(reader, i, DbType.Boolean);
      return value != null && Convert.ToBoolean(value);
    }

    public int ReadInt32(IDataReader reader, int i)
    {
      object value = Read(reader, i, DbType.Int32);
      return value == null ? 0 : Convert.ToInt32(value);
    }

    public DateTime ReadDateTime(IDataReader reader, int i)
    {
      object value = Read(reader, i, DbType.DateTime);
      return value == null ? DateTime.MinValue : Convert.ToDateTime(value);
    }

    public byte[] ReadBytes(IDataReader reader, int i)
    {
      return Read(reader, i, DbType.Binary) as byte[];
    }
  }
}
