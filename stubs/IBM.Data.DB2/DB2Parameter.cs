// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// A command parameter. Its DB2Type is the one set (directly or through DbType) or, when none was
// set, the one that fits its value; it decides the PostgreSQL type the value is sent as.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
  public sealed class DB2Parameter : DbParameter, ICloneable
  {
    private DB2Type db2Type;
    private bool typeSet;
    private string parameterName = "";
    private string sourceColumn = "";
    private object value;
    private ParameterDirection direction = ParameterDirection.Input;
    private DataRowVersion sourceVersion = DataRowVersion.Current;

    public DB2Parameter()
    {
    }

    public DB2Parameter(string parameterName, object value)
    {
      this.parameterName = parameterName ?? "";
      this.value = value;
    }

    public DB2Parameter(string parameterName, DB2Type type)
    {
      this.parameterName = parameterName ?? "";
      DB2Type = type;
    }

    public DB2Type DB2Type
    {
      get { return typeSet ? db2Type : TypeMap.FromValue(value); }
      set
      {
        db2Type = value;
        typeSet = true;
      }
    }

    /// <summary>
    /// True when the type was given rather than taken from the value.
    /// </summary>
    internal bool TypeSet
    {
      get { return typeSet; }
    }

    public override DbType DbType
    {
      get { return TypeMap.ToDbType(DB2Type); }
      set { DB2Type = TypeMap.FromDbType(value); }
    }

    public override void ResetDbType()
    {
      typeSet = false;
      db2Type = DB2Type.Invalid;
    }

    public override ParameterDirection Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    public override bool IsNullable { get; set; }

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? ""; }
    }

    public override byte Precision { get; set; }

    public override byte Scale { get; set; }

    public override int Size { get; set; }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? ""; }
    }

    public override bool SourceColumnNullMapping { get; set; }

    public override DataRowVersion SourceVersion
    {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    public override object Value
    {
      get { return value; }
      set { this.value = value; }
    }

    object ICloneable.Clone()
    {
      DB2Parameter p = new DB2Parameter();
      p.db2Type = db2Type;
      p.typeSet = typeSet;
      p.parameterName = parameterName;
      p.sourceColumn = sourceColumn;
      p.value = value is ICloneable ? ((ICloneable)value).Clone() : value;
      p.direction = direction;
      p.sourceVersion = sourceVersion;
      p.IsNullable = IsNullable;
      p.Precision = Precision;
      p.Scale = Scale;
      p.Size = Size;
      p.SourceColumnNullMapping = SourceColumnNullMapping;
      return p;
    }

    public override string ToString()
    {
      return parameterName;
    }
  }

  public sealed class DB2ParameterCollection : DbParameterCollection
  {
    private readonly List<DB2Parameter> items = new List<DB2Parameter>();

    internal IList<DB2Parameter> Items
    {
      get { return items; }
    }

    public DB2Parameter Add(DB2Parameter value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      items.Add(value);
      return value;
    }

    public override int Add(object value)
    {
      Add((DB2Parameter)value);
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object v in values)
        Add(v);
    }

    public override void Clear()
    {
      items.Clear();
    }

    public override bool Contains(object value)
    {
      return items.Contains(value as DB2Parameter);
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public override int IndexOf(object value)
    {
      return items.IndexOf(value as DB2Parameter);
    }

    public override int IndexOf(string parameterName)
    {
      for (int i = 0; i < items.Count; i++)
        if (string.Equals(items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    public override void Insert(int index, object value)
    {
      items.Insert(index, (DB2Parameter)value);
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }

    public override void Remove(object value)
    {
      items.Remove((DB2Parameter)value);
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
      int i = IndexOf(parameterName);
      if (i < 0)
        throw new IndexOutOfRangeException(parameterName);
      items.RemoveAt(i);
    }

    public override object SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
    }

    public new DB2Parameter this[int index]
    {
      get { return items[index]; }
      set { items[index] = value; }
    }

    public new DB2Parameter this[string parameterName]
    {
      get
      {
        int i = IndexOf(parameterName);
        if (i < 0)
          throw new IndexOutOfRangeException(parameterName);
        return items[i];
      }
      set
      {
        int i = IndexOf(parameterName);
        if (i < 0)
          throw new IndexOutOfRangeException(parameterName);
        items[i] = value;
      }
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return this[parameterName];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      items[index] = (DB2Parameter)value;
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      this[parameterName] = (DB2Parameter)value;
    }
  }
}
