/*
 * Tree nodes for the connection browser. Table and view nodes start with an empty column list that
 * AddColumn fills, and column nodes carry a name and a data type string. Each node reports its
 * kind through Type.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
	internal class ViewNode : ConnectionItemBase
	{
		public ViewNode(string name)
		{
			Name = name;
			Columns = new List<ColumnNode>();
		}

		public override NodeType Type
		{
			get
			{
				return NodeType.View;
			}
		}

		public void AddColumn(ColumnNode column)
		{
			Columns.Add(column);
		}
	}
	internal class TableNode : ConnectionItemBase
	{
		public TableNode(string name)
		{
			Name = name;
			Columns = new List<ColumnNode>();
		}

		public override NodeType Type
		{
			get
			{
				return NodeType.Table;
			}
		}

		public void AddColumn(ColumnNode column)
		{
			Columns.Add(column);
		}
	}
	internal class ColumnNode : ConnectionItemBase
	{
		public ColumnNode(string name, string datatype)
		{
			Name = name;
			DataType = datatype;
		}

		public override NodeType Type
		{
			get
			{
				return NodeType.Column;
			}
		}
	}
}
