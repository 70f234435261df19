/*
 * Holds the column names and a two-dimensional string grid for a create-view action. Instances are
 * meant to come from DbActionFactory, and Accept dispatches to the visitor's matching Visit
 * overload.
 */
using System;

namespace Devart.Common.Entity
{
	internal class CreateViewAction : ArrayDbActionBase
	{
		private string[] columns;

		private string[,] valueGrid;

		protected CreateViewAction()
			: base(DbActionKind.CreateView)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static CreateViewAction Create()
		{
			return new CreateViewAction();
		}

		public string[] GetColumns()
		{
			return this.columns;
		}

		public void SetColumns(string[] value)
		{
			this.columns = value;
		}

		public string[,] GetValueGrid()
		{
			return this.valueGrid;
		}

		public void SetValueGrid(string[,] value)
		{
			this.valueGrid = value;
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
