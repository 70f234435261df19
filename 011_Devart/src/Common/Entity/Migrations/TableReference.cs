/*
 * Holds a table name in a settable property, nothing more.
 */
namespace Devart.Common.Entity.Migrations
{
	internal class TableReference
	{
		private string name;

		public TableReference()
		{
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
