/*
 * Base of the nodes of the source editor's object tree (Devart.SSIS.Common.v150.Design.cs): a table or view with its
 * columns, or a column with its data type, the table it belongs to and whether it takes nulls.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
  internal enum NodeType
  {
    Table,
    View,
    Column
  }

  internal abstract class ConnectionItemBase
  {
    public abstract NodeType Type { get; }

    /// <summary>
    /// The name, quoted as the provider needs it in SQL.
    /// </summary>
    public string Name { get; set; }

    public string Schema { get; set; }

    /// <summary>
    /// For a column, the name of its table or view.
    /// </summary>
    public string Parent { get; set; }

    /// <summary>
    /// For a column, its data type name.
    /// </summary>
    public string DataType { get; set; }

    public bool Nullable { get; set; }

    /// <summary>
    /// For a table or view, its columns; null for a column.
    /// </summary>
    public List<ColumnNode> Columns { get; set; }
  }
}
