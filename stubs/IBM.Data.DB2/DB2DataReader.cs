// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// A forward-only reader over an Npgsql reader. Column types are reported as DB2 types (TypeMap);
// the DB2-typed getters wrap the value in the IBM.Data.DB2Types structures; the schema table is
// built from Npgsql's column schema, which reads base table, key and identity facts from the
// PostgreSQL catalog. A page reader skips and limits the rows of the first result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using IBM.Data.DB2Types;
using Npgsql;
using Npgsql.Schema;

namespace IBM.Data.DB2
{
  public sealed class DB2DataReader : DbDataReader
  {
    private readonly DB2Command command;
    private readonly NpgsqlCommand npgsqlCommand;
    private readonly NpgsqlDataReader inner;
    private readonly List<DB2Parameter> outputs;
    private readonly DB2Parameter returnValue;
    private int skip;
    private int max;
    private int rowsRead;
    private bool firstResult = true;
    private bool onRow;
    private bool closed;
    private int recordsAffected = -1;

    internal DB2DataReader(DB2Command command, NpgsqlCommand npgsqlCommand, NpgsqlDataReader inner,
      List<DB2Parameter> outputs, DB2Parameter returnValue, int skip, int max)
    {
      this.command = command;
      this.npgsqlCommand = npgsqlCommand;
      this.inner = inner;
      this.outputs = outputs;
      this.returnValue = returnValue;
      this.skip = skip;
      this.max = max;
      CacheData = true;
    }

    internal bool HasOutputs
    {
      get { return outputs.Count > 0 || returnValue != null; }
    }

    /// <summary>
    /// Large values are always read whole, so the setting is only kept.
    /// </summary>
    public bool CacheData { get; set; }

    /// <summary>
    /// True while the reader stands on a row.
    /// </summary>
    internal bool IsValidRow
    {
      get { return !closed && onRow; }
    }

    public override bool Read()
    {
      try
      {
        if (firstResult)
        {
          while (skip > 0)
          {
            skip--;
            if (!inner.Read())
            {
              skip = 0;
              onRow = false;
              return false;
            }
          }
          if (max >= 0 && rowsRead >= max)
          {
            onRow = false;
            return false;
          }
        }
        onRow = inner.Read();
        if (onRow && firstResult)
        {
          if (rowsRead == 0 && HasOutputs)
            SetOutputs();
          rowsRead++;
        }
        return onRow;
      }
      catch (Exception e)
      {
        throw Convert(e);
      }
    }

    /// <summary>
    /// Output parameters take the values of the first row, column by column in parameter order;
    /// the return value takes the first column when there are no output parameters.
    /// </summary>
    private void SetOutputs()
    {
      for (int i = 0; i < outputs.Count && i < inner.FieldCount; i++)
        outputs[i].Value = inner.GetValue(i);
      if (returnValue != null && outputs.Count == 0 && inner.FieldCount > 0)
        returnValue.Value = inner.GetValue(0);
    }

    public override bool NextResult()
    {
      try
      {
        firstResult = false;
        onRow = false;
        return inner.NextResult();
      }
      catch (Exception e)
      {
        throw Convert(e);
      }
    }

    public override void Close()
    {
      if (closed)
        return;
      closed = true;
      onRow = false;
      try
      {
        inner.Close();
        recordsAffected = inner.RecordsAffected;
      }
      catch (Exception e)
      {
        throw Convert(e);
      }
      finally
      {
        command.Finished(npgsqlCommand);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }

    public override bool IsClosed
    {
      get { return closed; }
    }

    public override int RecordsAffected
    {
      get { return closed ? recordsAffected : inner.RecordsAffected; }
    }

    public override int Depth
    {
      get { return 0; }
    }

    public override bool HasRows
    {
      get { return inner.HasRows; }
    }

    public override int FieldCount
    {
      get { return inner.FieldCount; }
    }

    public override int VisibleFieldCount
    {
      get { return inner.FieldCount; }
    }

    public override object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override string GetName(int ordinal)
    {
      return inner.GetName(ordinal);
    }

    public override int GetOrdinal(string name)
    {
      return inner.GetOrdinal(name);
    }

    public override Type GetFieldType(int ordinal)
    {
      return inner.GetFieldType(ordinal);
    }

    public override string GetDataTypeName(int ordinal)
    {
      string pgName = inner.GetDataTypeName(ordinal);
      return TypeMap.DB2Name(TypeMap.FromPgName(pgName), pgName);
    }

    /// <summary>
    /// The DB2 type of a column.
    /// </summary>
    internal DB2Type GetDB2Type(int ordinal)
    {
      return TypeMap.FromPgName(inner.GetDataTypeName(ordinal));
    }

    public override bool IsDBNull(int ordinal)
    {
      return Get(() => inner.IsDBNull(ordinal));
    }

    public override object GetValue(int ordinal)
    {
      return Get(() => inner.GetValue(ordinal));
    }

    public override int GetValues(object[] values)
    {
      int n = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < n; i++)
        values[i] = GetValue(i);
      return n;
    }

    public override bool GetBoolean(int ordinal)
    {
      return System.Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture);
    }

    public override byte GetByte(int ordinal)
    {
      return System.Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture);
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      return Get(() => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length));
    }

    public override char GetChar(int ordinal)
    {
      return Get(() => inner.GetChar(ordinal));
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      return Get(() => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length));
    }

    public override DateTime GetDateTime(int ordinal)
    {
      return Get(() => inner.GetDateTime(ordinal));
    }

    public DateTimeOffset GetDateTimeOffset(int ordinal)
    {
      return Get(() => inner.GetFieldType(ordinal) == typeof(DateTimeOffset) || GetDB2Type(ordinal) == DB2Type.TimeStampWithTimeZone
        ? inner.GetFieldValue<DateTimeOffset>(ordinal)
        : new DateTimeOffset(System.Convert.ToDateTime(inner.GetValue(ordinal), CultureInfo.InvariantCulture)));
    }

    public TimeSpan GetTimeSpan(int ordinal)
    {
      return Get(() => inner.GetTimeSpan(ordinal));
    }

    public override decimal GetDecimal(int ordinal)
    {
      return Get(() => inner.GetDecimal(ordinal));
    }

    public override double GetDouble(int ordinal)
    {
      return Get(() => inner.GetDouble(ordinal));
    }

    public override float GetFloat(int ordinal)
    {
      return Get(() => inner.GetFloat(ordinal));
    }

    public override Guid GetGuid(int ordinal)
    {
      return Get(() => inner.GetFieldType(ordinal) == typeof(Guid) ? inner.GetGuid(ordinal) : new Guid(System.Convert.ToString(inner.GetValue(ordinal), CultureInfo.InvariantCulture)));
    }

    public override short GetInt16(int ordinal)
    {
      return Get(() => inner.GetInt16(ordinal));
    }

    public override int GetInt32(int ordinal)
    {
      return Get(() => inner.GetInt32(ordinal));
    }

    public override long GetInt64(int ordinal)
    {
      return Get(() => inner.GetInt64(ordinal));
    }

    public override string GetString(int ordinal)
    {
      return Get(() => inner.GetString(ordinal));
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, false);
    }

    #region DB2 typed values

    /// <summary>
    /// The value of a column as the DB2Types structure of its DB2 type; a column of a PostgreSQL
    /// type without a DB2 counterpart gives its plain value.
    /// </summary>
    public object GetDB2Value(int ordinal)
    {
      switch (GetDB2Type(ordinal))
      {
        case DB2Type.SmallInt: return GetDB2Int16(ordinal);
        case DB2Type.Integer: return GetDB2Int32(ordinal);
        case DB2Type.BigInt: return GetDB2Int64(ordinal);
        case DB2Type.Real: return GetDB2Real(ordinal);
        case DB2Type.Double: return GetDB2Double(ordinal);
        case DB2Type.Decimal: return GetDB2Decimal(ordinal);
        case DB2Type.Date: return GetDB2Date(ordinal);
        case DB2Type.Time: return GetDB2Time(ordinal);
        case DB2Type.Timestamp: return GetDB2TimeStamp(ordinal);
        case DB2Type.TimeStampWithTimeZone: return GetDB2TimeStampOffset(ordinal);
        case DB2Type.Char: case DB2Type.VarChar: return GetDB2String(ordinal);
        case DB2Type.Clob: return GetDB2Clob(ordinal);
        case DB2Type.Blob: return GetDB2Blob(ordinal);
        case DB2Type.Xml: return GetDB2Xml(ordinal);
        default: return GetValue(ordinal);
      }
    }

    public DB2Int16 GetDB2Int16(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Int16.Null : new DB2Int16(System.Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Int32 GetDB2Int32(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Int32.Null : new DB2Int32(System.Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Int64 GetDB2Int64(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Int64.Null : new DB2Int64(System.Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Real GetDB2Real(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Real.Null : new DB2Real(System.Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Real370 GetDB2Real370(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Real370.Null : new DB2Real370(System.Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Double GetDB2Double(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Double.Null : new DB2Double(System.Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Decimal GetDB2Decimal(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Decimal.Null : new DB2Decimal(System.Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2DecimalFloat GetDB2DecimalFloat(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2DecimalFloat.Null : new DB2DecimalFloat(System.Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    public DB2Date GetDB2Date(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Date.Null : new DB2Date(ToDateTime(GetValue(ordinal)));
    }

    public DB2Time GetDB2Time(int ordinal)
    {
      if (IsDBNull(ordinal))
        return DB2Time.Null;
      object v = GetValue(ordinal);
      return new DB2Time(v is TimeSpan ? (TimeSpan)v : ToDateTime(v).TimeOfDay);
    }

    /// <summary>
    /// PostgreSQL keeps timestamps to the microsecond, so the precision is 6.
    /// </summary>
    public DB2TimeStamp GetDB2TimeStamp(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2TimeStamp.Null : new DB2TimeStamp(ToDateTime(GetValue(ordinal)), 6);
    }

    public DB2TimeStampOffset GetDB2TimeStampOffset(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2TimeStampOffset.Null : new DB2TimeStampOffset(GetDateTimeOffset(ordinal), 6);
    }

    public DB2String GetDB2String(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2String.Null : new DB2String(ToText(GetValue(ordinal)));
    }

    public DB2Clob GetDB2Clob(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Clob.Null : new DB2Clob(ToText(GetValue(ordinal)));
    }

    public DB2Xml GetDB2Xml(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Xml.Null : new DB2Xml(ToText(GetValue(ordinal)));
    }

    public DB2Binary GetDB2Binary(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Binary.Null : new DB2Binary(ToBytes(GetValue(ordinal)));
    }

    public DB2Blob GetDB2Blob(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2Blob.Null : new DB2Blob(ToBytes(GetValue(ordinal)));
    }

    public DB2RowId GetDB2RowId(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2RowId.Null : new DB2RowId(ToBytes(GetValue(ordinal)));
    }

    public DB2XsrObjectId GetDB2XsrObjectId(int ordinal)
    {
      return IsDBNull(ordinal) ? DB2XsrObjectId.Null : new DB2XsrObjectId(System.Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture));
    }

    private static DateTime ToDateTime(object v)
    {
      if (v is DateTimeOffset)
        return ((DateTimeOffset)v).DateTime;
      return System.Convert.ToDateTime(v, CultureInfo.InvariantCulture);
    }

    private static string ToText(object v)
    {
      return v is byte[] ? Encoding.UTF8.GetString((byte[])v) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    private static byte[] ToBytes(object v)
    {
      if (v is byte[])
        return (byte[])v;
      if (v is Guid)
        return ((Guid)v).ToByteArray();
      return Encoding.UTF8.GetBytes(System.Convert.ToString(v, CultureInfo.InvariantCulture));
    }

    #endregion

    #region Schema table

    /// <summary>
    /// One row per column: the standard schema table columns, ProviderType holding the DB2Type as
    /// int, NumericPrecision and NumericScale as short (255 for a numeric without a declared
    /// precision), and the base names, key and identity facts from the catalog.
    /// </summary>
    public override DataTable GetSchemaTable()
    {
      if (inner.FieldCount == 0)
        return null;
      ReadOnlyCollection<NpgsqlDbColumn> columns;
      try
      {
        columns = inner.GetColumnSchema();
      }
      catch (Exception e)
      {
        throw Convert(e);
      }
      DataTable table = new DataTable("SchemaTable");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
      table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
      table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
      table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
      table.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
      table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
      table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
      table.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
      table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
      table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
      table.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
      table.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsAliased, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
      table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
      table.Columns.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
      table.Columns.Add("DataTypeName", typeof(string));

      foreach (NpgsqlDbColumn c in columns)
      {
        DB2Type type = TypeMap.FromPgName(c.DataTypeName);
        DataRow row = table.NewRow();
        row[SchemaTableColumn.ColumnName] = c.ColumnName;
        row[SchemaTableColumn.ColumnOrdinal] = c.ColumnOrdinal ?? table.Rows.Count;
        row[SchemaTableColumn.ColumnSize] = ColumnSize(c, type);
        object precision, scale;
        Numeric(c, type, out precision, out scale);
        row[SchemaTableColumn.NumericPrecision] = precision;
        row[SchemaTableColumn.NumericScale] = scale;
        row[SchemaTableColumn.DataType] = c.DataType ?? typeof(object);
        row[SchemaTableColumn.ProviderType] = (int)type;
        row[SchemaTableColumn.IsLong] = TypeMap.IsLong(type);
        row[SchemaTableColumn.AllowDBNull] = c.AllowDBNull ?? true;
        row[SchemaTableOptionalColumn.IsReadOnly] = c.IsReadOnly ?? (c.BaseColumnName == null);
        row[SchemaTableOptionalColumn.IsRowVersion] = false;
        row[SchemaTableColumn.IsUnique] = c.IsUnique ?? false;
        row[SchemaTableColumn.IsKey] = c.IsKey ?? false;
        row[SchemaTableOptionalColumn.IsAutoIncrement] = (c.IsAutoIncrement ?? false) || (c.IsIdentity ?? false);
        row[SchemaTableColumn.IsAliased] = c.IsAliased ?? false;
        row[SchemaTableColumn.IsExpression] = c.BaseColumnName == null;
        row[SchemaTableColumn.BaseSchemaName] = (object)c.BaseSchemaName ?? DBNull.Value;
        row[SchemaTableOptionalColumn.BaseCatalogName] = (object)c.BaseCatalogName ?? DBNull.Value;
        row[SchemaTableColumn.BaseTableName] = (object)c.BaseTableName ?? DBNull.Value;
        row[SchemaTableColumn.BaseColumnName] = (object)c.BaseColumnName ?? DBNull.Value;
        row["DataTypeName"] = TypeMap.DB2Name(type, c.DataTypeName);
        table.Rows.Add(row);
      }
      foreach (DataColumn dc in table.Columns)
        dc.ReadOnly = true;
      return table;
    }

    private static int ColumnSize(NpgsqlDbColumn c, DB2Type type)
    {
      if (c.ColumnSize.HasValue && c.ColumnSize.Value > 0)
        return c.ColumnSize.Value;
      switch (type)
      {
        case DB2Type.SmallInt: return 2;
        case DB2Type.Integer: return 4;
        case DB2Type.BigInt: return 8;
        case DB2Type.Real: return 4;
        case DB2Type.Double: return 8;
        case DB2Type.Date: return 10;
        case DB2Type.Time: return 8;
        case DB2Type.Timestamp: return 26;
        case DB2Type.TimeStampWithTimeZone: return 32;
        case DB2Type.Decimal: return c.NumericPrecision ?? 1000;
        default: return int.MaxValue;
      }
    }

    private static void Numeric(NpgsqlDbColumn c, DB2Type type, out object precision, out object scale)
    {
      precision = DBNull.Value;
      scale = DBNull.Value;
      switch (type)
      {
        case DB2Type.SmallInt: precision = (short)5; scale = (short)0; break;
        case DB2Type.Integer: precision = (short)10; scale = (short)0; break;
        case DB2Type.BigInt: precision = (short)19; scale = (short)0; break;
        case DB2Type.Real: precision = (short)24; break;
        case DB2Type.Double: precision = (short)53; break;
        case DB2Type.Decimal:
          precision = (short)(c.NumericPrecision ?? 255);
          scale = (short)(c.NumericScale ?? 255);
          break;
        case DB2Type.Timestamp:
        case DB2Type.TimeStampWithTimeZone:
          scale = (short)(c.NumericScale ?? 6);
          break;
      }
    }

    #endregion

    private T Get<T>(Func<T> read)
    {
      try
      {
        return read();
      }
      catch (Exception e)
      {
        throw Convert(e);
      }
    }

    private static Exception Convert(Exception e)
    {
      Exception c = DB2Exception.From(e);
      return c == e ? e : c;
    }
  }
}
