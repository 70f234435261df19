/*
 * Holds the data of a create-table action: column names, a two-dimensional string grid, key names
 * and a second grid. It has only getters and setters, and Accept hands the action to the visitor's
 * matching Visit overload.
 */
using System;

namespace Devart.Common.Entity
{
	internal class CreateTableAction : ArrayDbActionBase
	{
		/// <summary>
		/// All four arrays start null and are stored by reference, so a visitor sees exactly what
		/// the caller set.
		/// </summary>
		private string[] columns;

		private string[,] valueGrid;

		private string[] keys;

		private string[,] keyGrid;

		protected CreateTableAction()
			: base(DbActionKind.CreateTable)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static CreateTableAction Create()
		{
			return new CreateTableAction();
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

		public string[] GetKeys()
		{
			return this.keys;
		}

		public void SetKeys(string[] value)
		{
			this.keys = value;
		}

		public string[,] GetKeyGrid()
		{
			return this.keyGrid;
		}

		public void SetKeyGrid(string[,] value)
		{
			this.keyGrid = value;
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
