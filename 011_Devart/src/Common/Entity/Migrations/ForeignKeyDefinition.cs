/*
 * Carries a foreign key's name, its schema-qualified table and principal table, and its column
 * names. Drop mappings leave Columns and PrincipalTable null.
 */
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity.Migrations
{
	internal class ForeignKeyDefinition : NamedOperationBase
	{
		private string principalTable;
		private string table;
		private string[] columns;
		public ForeignKeyDefinition()
		{
		}

		public string PrincipalTable
		{
			get { return principalTable; }
			set { principalTable = value; }
		}

		public string Table
		{
			get { return table; }
			set { table = value; }
		}

		public string[] Columns
		{
			get { return columns; }
			set { columns = value; }
		}
	}
}
