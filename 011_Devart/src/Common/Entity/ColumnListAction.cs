/*
 * Describes a column-list database action: a list of column names plus three text parts, which
 * IQualifiedName exposes as its first, second and third parts. The attribute on Create warns
 * callers to build instances through DbActionFactory. Accept double-dispatches to the visitor's
 * Visit overload for this type.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	internal class ColumnListAction : NamedDbActionBase, IQualifiedName
	{
		private List<string> columns;

		private string primaryText;

		private string secondaryText;

		private string tertiaryText;

		protected ColumnListAction()
			: base(DbActionKind.ColumnList)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ColumnListAction Create()
		{
			return new ColumnListAction();
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}

		/// <summary>
		/// Returns the stored list itself, so a caller's changes to it show up in this action. It
		/// is null until SetColumns is called.
		/// </summary>
		public List<string> GetColumns()
		{
			return this.columns;
		}

		public void SetColumns(List<string> value)
		{
			this.columns = value;
		}

		public string GetPrimaryText()
		{
			return this.primaryText;
		}

		string IQualifiedName.GetFirstPart()
		{
			return this.GetPrimaryText();
		}

		public void SetPrimaryText(string value)
		{
			this.primaryText = value;
		}

		public string GetSecondaryText()
		{
			return this.secondaryText;
		}

		string IQualifiedName.GetSecondPart()
		{
			return this.GetSecondaryText();
		}

		public void SetSecondaryText(string value)
		{
			this.secondaryText = value;
		}

		public string GetTertiaryText()
		{
			return this.tertiaryText;
		}

		string IQualifiedName.GetThirdPart()
		{
			return this.GetTertiaryText();
		}

		public void SetTertiaryText(string value)
		{
			this.tertiaryText = value;
		}
	}
}
