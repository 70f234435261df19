/*
 * Typed view of loader columns for bulk loading: it casts the base collection's entries to
 * DB2LoaderColumn and builds new columns from a name and a .NET type.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.DB2
{
  [DefaultMember("Item")]
  [ListBindable(false)]
  public class DB2ColumnCollection : LoaderColumnCollection
  {
    public new DB2LoaderColumn GetColumn(int index) {
      return (DB2LoaderColumn)base.GetColumn(index);
    }

    public void SetColumn(int index, DB2LoaderColumn column) {
      base.SetColumn(index, column);
    }

    /// <summary>
    /// Looks the column up by name and returns the column, not an index.
    /// </summary>
    public new DB2LoaderColumn FindColumnIndex(string name) {
      return (DB2LoaderColumn)base.GetColumn(name);
    }

    public void SetColumn(string name, DB2LoaderColumn column) {
      base.SetColumn(name, column);
    }

    /// <summary>
    /// Returns the index the base collection assigns to the new column.
    /// </summary>
    public int AddColumn(string name, Type dataType) {
      DB2LoaderColumn column = new DB2LoaderColumn(name, dataType);
      return base.AddColumn(column);
    }

    public int Add(string name, Type dataType) {
      return AddColumn(name, dataType);
    }

    public DB2ColumnCollection() { }
  }
}
