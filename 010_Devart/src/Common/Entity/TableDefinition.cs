/*
 * Represents a table as a scan expression that owns its column list. AddColumn builds a column
 * linked back to this table and appends it. Columns and GetPrimaryKeyColumns read from that same
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents a table with its columns.
	/// </summary>
	internal class TableDefinition : ScanExpression
	{
    private List<ColumnDefinition> columnListField;

    public TableDefinition()
    {
      // Creating the list here means AddColumn and the queries never meet a null list.
      SetColumnList(new List<ColumnDefinition>());
    }

    public List<ColumnDefinition> GetColumnList()
    {
      return columnListField;
    }

    private void SetColumnList(List<ColumnDefinition> value)
    {
      columnListField = value;
    }

    public override PropertyExpression AddColumn(string name)
    {
      ColumnDefinition column = new ColumnDefinition(name, this);
      // Names are not checked, so adding the same name twice gives two columns.
      GetColumnList().Add(column);
      return column;
    }

    public IEnumerable<ColumnDefinition> GetPrimaryKeyColumns()
    {
      // Where is lazy, so a key flag set after this call is still seen when the result is
      // enumerated.
      return GetColumnList().Where(c => c.IsPrimaryKey);
    }

    public override IEnumerable<PropertyExpression> Columns
    {
      get { return GetColumnList().OfType<PropertyExpression>(); }
    }

    public override void Accept(ExpressionVisitor visitor)
    {
      visitor.VisitScanExpression(this);
    }

    public override R Accept<R>(IResultVisitor<R> visitor)
    {
      // The cast selects the ScanExpression overload of Visit.
      return visitor.Visit((ScanExpression)this);
    }

	}
}
