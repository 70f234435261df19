/*
 * Holds a grid of string values with column names as a DB action of the Array kind, and hands
 * itself to a visitor so the visitor's overload for this type does the work.
 */
namespace Devart.Common.Entity
{
	using System;

	internal partial class ArrayDbAction : ArrayDbActionBase
	{
		protected ArrayDbAction() 
			: base(DbActionKind.Array)
		{
		}
		/// <summary>
		/// The constructor is protected, so code outside the class hierarchy builds instances here,
		/// and the Obsolete mark warns any direct caller.
		/// </summary>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ArrayDbAction Create()
		{
			return new ArrayDbAction();
		}

		public string[] ColumnNames
		{
			get
			{
				return _columnNames;
			}
			set
			{
				_columnNames = value;
			}
		}

		public string[,] ValueGrid
		{
			get
			{
				return _valueGrid;
			}
			set
			{
				_valueGrid = value;
			}
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
