/*
 * Carries a primary key's name and schema-qualified table, as filled from add and drop operations.
 */
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity.Migrations
{
	internal class PrimaryKeyDefinition : NamedOperationBase
	{
		private string table;

		public PrimaryKeyDefinition()
		{
		}

		public string Table
		{
			get { return table; }
			set { table = value; }
		}
	}
}
