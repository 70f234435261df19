// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// A command: text commands are translated (SqlTranslator) and run as they are, except that
// "CALL f(...)" of a PostgreSQL function becomes "SELECT * FROM f(...)"; a stored procedure
// command runs "CALL p(...)" for a procedure and "SELECT * FROM f(...)" for a function, and its
// output parameters take the values of the first row returned.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Npgsql;

namespace IBM.Data.DB2
{
  public sealed class DB2Command : DbCommand, ICloneable
  {
    private static readonly Regex callPattern = new Regex(
      @"^\s*CALL\s+((?:""(?:[^""]|"""")+""|[A-Za-z_][\w$]*)(?:\s*\.\s*(?:""(?:[^""]|"""")+""|[A-Za-z_][\w$]*))?)\s*(\(.*\))?\s*;?\s*$",
      RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private string commandText = "";
    private CommandType commandType = CommandType.Text;
    private int commandTimeout = 30;
    private DB2Connection connection;
    private DB2Transaction transaction;
    private readonly DB2ParameterCollection parameters = new DB2ParameterCollection();
    private NpgsqlCommand running;

    public DB2Command()
    {
    }

    public DB2Command(string commandText)
    {
      CommandText = commandText;
    }

    public DB2Command(string commandText, DB2Connection connection)
    {
      CommandText = commandText;
      this.connection = connection;
    }

    public DB2Command(string commandText, DB2Connection connection, DB2Transaction transaction)
      : this(commandText, connection)
    {
      this.transaction = transaction;
    }

    public override string CommandText
    {
      get { return commandText; }
      set { commandText = value ?? ""; }
    }

    public override CommandType CommandType
    {
      get { return commandType; }
      set { commandType = value; }
    }

    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set
      {
        if (value < 0)
          throw new ArgumentException("CommandTimeout");
        commandTimeout = value;
      }
    }

    public new DB2Connection Connection
    {
      get { return connection; }
      set { connection = value; }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { connection = (DB2Connection)value; }
    }

    public new DB2Transaction Transaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return transaction; }
      set { transaction = (DB2Transaction)value; }
    }

    public new DB2ParameterCollection Parameters
    {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource { get; set; }

    public new DB2Parameter CreateParameter()
    {
      return new DB2Parameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    /// <summary>
    /// The text is translated at every execution, so preparing only checks the connection.
    /// </summary>
    public override void Prepare()
    {
      // Unlike IBM's driver, which prepares the statement on the server, this stub sends nothing
      // to the server here, and Execute later runs the command without preparing it.
      CheckConnection();
    }

    public override void Cancel()
    {
      NpgsqlCommand cmd = running;
      if (cmd != null)
        cmd.Cancel();
    }

    public new DB2DataReader ExecuteReader()
    {
      return ExecuteReader(CommandBehavior.Default);
    }

    public new DB2DataReader ExecuteReader(CommandBehavior behavior)
    {
      return Execute(behavior, 0, -1);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteReader(behavior);
    }

    /// <summary>
    /// A reader over count rows starting at row startRow (1-based) of the result.
    /// </summary>
    public DB2DataReader ExecutePageReader(int startRow, int count)
    {
      if (startRow < 1)
        throw new ArgumentOutOfRangeException("startRow");
      return Execute(CommandBehavior.Default, startRow - 1, count);
    }

    public override int ExecuteNonQuery()
    {
      using (DB2DataReader reader = Execute(CommandBehavior.Default, 0, -1))
      {
        if (reader.HasOutputs)
          reader.Read();
        while (reader.NextResult())
        {
        }
        reader.Close();
        return reader.RecordsAffected;
      }
    }

    public override object ExecuteScalar()
    {
      using (DB2DataReader reader = Execute(CommandBehavior.Default, 0, -1))
      {
        object result = null;
        if (reader.Read() && reader.FieldCount > 0)
          result = reader.GetValue(0);
        return result;
      }
    }

    /// <summary>
    /// An XML reader over the first column of the rows returned.
    /// </summary>
    public XmlReader ExecuteXmlReader()
    {
      StringBuilder sb = new StringBuilder();
      using (DB2DataReader reader = Execute(CommandBehavior.Default, 0, -1))
      {
        while (reader.Read())
          if (!reader.IsDBNull(0))
            sb.Append(Convert.ToString(reader.GetValue(0)));
      }
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.ConformanceLevel = ConformanceLevel.Fragment;
      return XmlReader.Create(new StringReader(sb.ToString()), settings);
    }

    object ICloneable.Clone()
    {
      DB2Command c = new DB2Command(commandText, connection, transaction);
      c.commandType = commandType;
      c.commandTimeout = commandTimeout;
      foreach (DB2Parameter p in parameters)
        c.parameters.Add((DB2Parameter)((ICloneable)p).Clone());
      return c;
    }

    private void CheckConnection()
    {
      if (connection == null)
        throw new InvalidOperationException("The command has no connection.");
      connection.CheckOpen();
      if (transaction != null && transaction.IsZombied)
        transaction = null;
    }

    private DB2DataReader Execute(CommandBehavior behavior, int skip, int max)
    {
      CheckConnection();
      List<DB2Parameter> outputs = new List<DB2Parameter>();
      DB2Parameter returnValue = null;
      List<int> used = new List<int>();
      string sql;
      if (commandType == CommandType.StoredProcedure)
        sql = BuildCall(used, outputs, out returnValue);
      else
      {
        sql = SqlTranslator.Translate(commandText, parameters.Items, used);
        Match call = callPattern.Match(sql);
        if (call.Success)
        {
          RoutineInfo routine = RoutineInfo.Find(connection, call.Groups[1].Value, -1);
          if (routine != null && !routine.IsProcedure)
            sql = "SELECT * FROM " + call.Groups[1].Value + (call.Groups[2].Success ? call.Groups[2].Value : "()");
        }
      }

      NpgsqlCommand cmd = new NpgsqlCommand(sql, connection.Inner);
      cmd.CommandTimeout = commandTimeout;
      foreach (int index in used)
        cmd.Parameters.Add(ToNpgsql(parameters.Items[index], "p" + (index + 1)));
      try
      {
        running = cmd;
        // KeyInfo only makes Npgsql read base table, key and identity facts for the schema table,
        // which the driver always reports.
        NpgsqlDataReader reader = cmd.ExecuteReader(behavior | CommandBehavior.KeyInfo);
        return new DB2DataReader(this, cmd, reader, outputs, returnValue, skip, max);
      }
      catch (Exception e)
      {
        running = null;
        cmd.Dispose();
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
    }

    internal void Finished(NpgsqlCommand cmd)
    {
      if (running == cmd)
        running = null;
      cmd.Dispose();
    }

    /// <summary>
    /// "CALL p(...)" for a procedure, "SELECT * FROM f(...)" for a function. Parameters are taken in
    /// order (return value aside); an OUT argument of a procedure is passed as NULL, one of a
    /// function is left out. Output parameters are read from the result row in order.
    /// </summary>
    private string BuildCall(List<int> used, List<DB2Parameter> outputs, out DB2Parameter returnValue)
    {
      returnValue = null;
      List<int> args = new List<int>();
      for (int i = 0; i < parameters.Count; i++)
      {
        DB2Parameter p = parameters[i];
        if (p.Direction == ParameterDirection.ReturnValue)
          returnValue = p;
        else
        {
          args.Add(i);
          if (p.Direction != ParameterDirection.Input)
            outputs.Add(p);
        }
      }
      RoutineInfo routine = RoutineInfo.Find(connection, commandText, args.Count);
      bool isProcedure = routine == null || routine.IsProcedure;
      StringBuilder sb = new StringBuilder(isProcedure ? "CALL " : "SELECT * FROM ");
      if (routine != null)
        sb.Append(Quote(routine.Schema)).Append('.').Append(Quote(routine.Name));
      else
        sb.Append(commandText);
      sb.Append('(');
      bool first = true;
      foreach (int i in args)
      {
        DB2Parameter p = parameters[i];
        if (p.Direction == ParameterDirection.Output && !isProcedure)
          continue;
        if (!first)
          sb.Append(", ");
        first = false;
        if (p.Direction == ParameterDirection.Output)
          sb.Append("NULL");
        else
        {
          sb.Append("@p").Append(i + 1);
          used.Add(i);
        }
      }
      sb.Append(')');
      return sb.ToString();
    }

    private static string Quote(string name)
    {
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    private static NpgsqlParameter ToNpgsql(DB2Parameter p, string name)
    {
      NpgsqlParameter np = new NpgsqlParameter();
      np.ParameterName = name;
      object value = TypeMap.Unwrap(p.Value);
      if (value is byte[])
      {
        // Bytes are sent as bytea whatever the type (LONG VARCHAR, CHAR FOR BIT DATA, BLOB...).
        np.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Bytea;
        np.Value = value;
      }
      else if (p.TypeSet)
      {
        DB2Type type = p.DB2Type;
        NpgsqlTypes.NpgsqlDbType? t = TypeMap.ToNpgsql(type);
        if (t.HasValue)
          np.NpgsqlDbType = t.Value;
        np.Value = TypeMap.ConvertForType(value, type);
      }
      else
      {
        if (value is Guid || value is char)
          value = value.ToString();
        else if (value is ushort || value is uint || value is ulong || value is sbyte)
          value = TypeMap.ConvertForType(value, TypeMap.FromValue(value));
        np.Value = value;
      }
      return np;
    }
  }
}
