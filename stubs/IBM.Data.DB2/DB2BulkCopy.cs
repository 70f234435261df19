// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// Bulk copy: the rows of a DataRow array or a reader are inserted into DestinationTableName by a
// prepared, parameterized INSERT, inside the connection's transaction when one is running. Column
// mappings pair source columns with destination columns; without mappings the source columns go
// to the destination columns of the same position. Identity columns are written only with
// KeepIdentity. An error of a row's insert carries the row's 1-based number (DB2Error.RowNumber).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace IBM.Data.DB2
{
  [Flags]
  public enum DB2BulkCopyOptions
  {
    Default = 0,
    /// <summary>Source values are written to identity columns (OVERRIDING SYSTEM VALUE).</summary>
    KeepIdentity = 1,
    /// <summary>The destination table is locked (LOCK TABLE ... IN EXCLUSIVE MODE) for the copy.</summary>
    TableLock = 2,
    /// <summary>The destination table is emptied (TRUNCATE TABLE) before the copy's first write.</summary>
    Truncate = 4
  }

  public sealed class DB2BulkCopyColumnMapping
  {
    public DB2BulkCopyColumnMapping()
    {
    }

    public DB2BulkCopyColumnMapping(string sourceColumn, string destinationColumn)
    {
      SourceColumn = sourceColumn;
      DestinationColumn = destinationColumn;
    }

    public DB2BulkCopyColumnMapping(int sourceColumnOrdinal, string destinationColumn)
    {
      SourceOrdinal = sourceColumnOrdinal;
      DestinationColumn = destinationColumn;
    }

    public string SourceColumn { get; set; }
    public int SourceOrdinal { get; set; }
    public string DestinationColumn { get; set; }
  }

  public sealed class DB2BulkCopyColumnMappingCollection : CollectionBase
  {
    public DB2BulkCopyColumnMapping Add(DB2BulkCopyColumnMapping mapping)
    {
      List.Add(mapping);
      return mapping;
    }

    public DB2BulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
    {
      return Add(new DB2BulkCopyColumnMapping(sourceColumn, destinationColumn));
    }

    public DB2BulkCopyColumnMapping Add(int sourceColumnOrdinal, string destinationColumn)
    {
      return Add(new DB2BulkCopyColumnMapping(sourceColumnOrdinal, destinationColumn));
    }

    public DB2BulkCopyColumnMapping this[int index]
    {
      get { return (DB2BulkCopyColumnMapping)List[index]; }
    }
  }

  public sealed class DB2BulkCopy : IDisposable
  {
    private static readonly Regex simpleName = new Regex(@"^[A-Za-z_][A-Za-z0-9_$]*$");

    private DB2Connection connection;
    private readonly DB2BulkCopyOptions options;
    private readonly DB2BulkCopyColumnMappingCollection columnMappings = new DB2BulkCopyColumnMappingCollection();

    public DB2BulkCopy(DB2Connection connection)
      : this(connection, DB2BulkCopyOptions.Default)
    {
    }

    public DB2BulkCopy(DB2Connection connection, DB2BulkCopyOptions options)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      this.connection = connection;
      this.options = options;
      BulkCopyTimeout = 30;
    }

    public DB2BulkCopyColumnMappingCollection ColumnMappings
    {
      get { return columnMappings; }
    }

    public string DestinationTableName { get; set; }

    public int BulkCopyTimeout { get; set; }

    private bool truncated;

    public void WriteToServer(DataRow[] rows)
    {
      if (rows == null)
        throw new ArgumentNullException("rows");
      List<DataRow> live = new List<DataRow>();
      foreach (DataRow r in rows)
        if (r != null && r.RowState != DataRowState.Deleted)
          live.Add(r);
      if (live.Count == 0)
        return;
      DataColumnCollection columns = live[0].Table.Columns;
      Write(name => columns.IndexOf(name), columns.Count, sink =>
      {
        foreach (DataRow r in live)
          sink(i => r[i]);
      });
    }

    public void WriteToServer(IDataReader reader)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");
      // The rows are read before the first insert. A reader open on this same connection keeps it
      // busy (PostgreSQL runs one command at a time), so the source must come from elsewhere.
      List<object[]> rows = new List<object[]>();
      while (reader.Read())
      {
        object[] values = new object[reader.FieldCount];
        reader.GetValues(values);
        rows.Add(values);
      }
      Write(name => reader.GetOrdinal(name), reader.FieldCount, sink =>
      {
        foreach (object[] values in rows)
          sink(i => values[i]);
      });
    }

    public void Close()
    {
      connection = null;
    }

    void IDisposable.Dispose()
    {
      Close();
    }

    private delegate void RowSink(Func<int, object> value);

    private void Write(Func<string, int> sourceOrdinal, int sourceCount, Action<RowSink> rows)
    {
      if (connection == null)
        throw new InvalidOperationException("The bulk copy is closed.");
      if (string.IsNullOrEmpty(DestinationTableName))
        throw new InvalidOperationException("DestinationTableName is not set.");
      connection.CheckOpen();
      NpgsqlConnection cn = connection.Inner;
      NpgsqlTransaction own = null;
      // The 1-based number of the row being written, which an error reports; 0 outside the rows.
      int rowNumber = 0;
      try
      {
        // Destination columns, their types and their identity columns (known with KeyInfo), from an
        // empty result of the table.
        List<string> destNames = new List<string>();
        List<DB2Type> destTypes = new List<DB2Type>();
        List<string> identities = new List<string>();
        using (NpgsqlCommand probe = new NpgsqlCommand("SELECT * FROM " + DestinationTableName + " LIMIT 0", cn))
        using (NpgsqlDataReader r = probe.ExecuteReader(CommandBehavior.KeyInfo))
        {
          for (int i = 0; i < r.FieldCount; i++)
          {
            destNames.Add(r.GetName(i));
            destTypes.Add(TypeMap.FromPgName(r.GetDataTypeName(i)));
          }
          foreach (Npgsql.Schema.NpgsqlDbColumn c in r.GetColumnSchema())
            if ((c.IsAutoIncrement ?? false) || (c.IsIdentity ?? false))
              identities.Add(c.ColumnName);
        }

        List<int> sources = new List<int>();
        List<string> targets = new List<string>();
        List<DB2Type> types = new List<DB2Type>();
        // Without KeepIdentity the identity columns are left out, for the table to generate.
        bool keepIdentity = (options & DB2BulkCopyOptions.KeepIdentity) != 0;
        if (columnMappings.Count > 0)
        {
          foreach (DB2BulkCopyColumnMapping m in columnMappings)
          {
            int src = string.IsNullOrEmpty(m.SourceColumn) ? m.SourceOrdinal : sourceOrdinal(m.SourceColumn);
            if (src < 0 || src >= sourceCount)
              throw new InvalidOperationException("The source column " + m.SourceColumn + " does not exist.");
            string dest = string.IsNullOrEmpty(m.DestinationColumn) ? destNames[Math.Min(src, destNames.Count - 1)] : m.DestinationColumn;
            if (!keepIdentity && Find(dest, identities) >= 0)
              continue;
            sources.Add(src);
            targets.Add(dest);
            types.Add(TypeOf(dest, destNames, destTypes));
          }
        }
        else
        {
          for (int i = 0; i < Math.Min(sourceCount, destNames.Count); i++)
          {
            if (!keepIdentity && identities.Contains(destNames[i]))
              continue;
            sources.Add(i);
            targets.Add(destNames[i]);
            types.Add(destTypes[i]);
          }
        }

        StringBuilder sql = new StringBuilder("INSERT INTO ").Append(DestinationTableName).Append(" (");
        for (int i = 0; i < targets.Count; i++)
          sql.Append(i > 0 ? ", " : "").Append(QuoteName(targets[i]));
        sql.Append(')');
        if (keepIdentity)
          sql.Append(" OVERRIDING SYSTEM VALUE");
        sql.Append(" VALUES (");
        for (int i = 0; i < targets.Count; i++)
          sql.Append(i > 0 ? ", " : "").Append("@p").Append(i + 1);
        sql.Append(')');

        if ((options & DB2BulkCopyOptions.Truncate) != 0 && !truncated)
        {
          using (NpgsqlCommand truncate = new NpgsqlCommand("TRUNCATE TABLE " + DestinationTableName, cn))
            truncate.ExecuteNonQuery();
          truncated = true;
        }

        if ((options & DB2BulkCopyOptions.TableLock) != 0)
        {
          if (connection.ActiveTransaction == null)
            own = cn.BeginTransaction();
          using (NpgsqlCommand lockCmd = new NpgsqlCommand("LOCK TABLE " + DestinationTableName + " IN EXCLUSIVE MODE", cn))
            lockCmd.ExecuteNonQuery();
        }

        using (NpgsqlCommand insert = new NpgsqlCommand(sql.ToString(), cn))
        {
          insert.CommandTimeout = BulkCopyTimeout;
          for (int i = 0; i < targets.Count; i++)
          {
            NpgsqlParameter p = new NpgsqlParameter("p" + (i + 1), DBNull.Value);
            NpgsqlTypes.NpgsqlDbType? t = TypeMap.ToNpgsql(types[i]);
            if (t.HasValue)
              p.NpgsqlDbType = t.Value;
            insert.Parameters.Add(p);
          }
          bool prepared = false;
          rows(value =>
          {
            rowNumber++;
            for (int i = 0; i < sources.Count; i++)
            {
              object v = TypeMap.Unwrap(value(sources[i]));
              insert.Parameters[i].Value = TypeMap.ConvertForType(v, types[i]);
            }
            if (!prepared)
            {
              insert.Prepare();
              prepared = true;
            }
            insert.ExecuteNonQuery();
          });
          rowNumber = 0;
        }
        if (own != null)
          own.Commit();
      }
      catch (Exception e)
      {
        if (own != null)
          own.Rollback();
        Exception c = DB2Exception.From(e);
        if (rowNumber > 0 && c is DB2Exception)
          ((DB2Exception)c).Errors[0].RowNumber = rowNumber;
        if (c == e)
          throw;
        throw c;
      }
    }

    private static DB2Type TypeOf(string dest, List<string> names, List<DB2Type> types)
    {
      int i = Find(dest, names);
      return i >= 0 ? types[i] : DB2Type.Invalid;
    }

    /// <summary>
    /// The index of a destination column (quoted or plain) among the table's column names; -1 if
    /// none.
    /// </summary>
    private static int Find(string dest, List<string> names)
    {
      string plain = dest.StartsWith("\"", StringComparison.Ordinal) ? dest.Trim('"').Replace("\"\"", "\"") : dest;
      for (int i = 0; i < names.Count; i++)
        if (names[i] == plain)
          return i;
      for (int i = 0; i < names.Count; i++)
        if (string.Equals(names[i], plain, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    /// <summary>
    /// A quoted name stays as it is, a plain one is left to the server's case folding, any other
    /// is quoted.
    /// </summary>
    private static string QuoteName(string name)
    {
      if (name.StartsWith("\"", StringComparison.Ordinal) || simpleName.IsMatch(name))
        return name;
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }
  }
}
