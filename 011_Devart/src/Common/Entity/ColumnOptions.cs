/*
 * Holds one on/off flag for a column, which the constructor switches on.
 */
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity
{
	internal class ColumnOptions
	{
		private bool isEnabled;

		public ColumnOptions()
		{
			IsEnabled = true;
		}

		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}
}
