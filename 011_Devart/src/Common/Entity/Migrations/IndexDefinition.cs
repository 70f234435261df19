/*
 * Carries an index or unique constraint's name, its schema-qualified table, and its column names.
 */
namespace Devart.Common.Entity.Migrations
{
	internal class IndexDefinition : NamedOperationBase
	{
		private string table;
		private string[] columns;
		public IndexDefinition()
		{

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
