/*
 * Describes a primary-key database action: a flag, a list of key column names and three text
 * parts, which IQualifiedName exposes as first, second and third parts. Instances are meant to
 * come from DbActionFactory, and Accept passes the action to the visitor's matching Visit
 * overload.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	internal class PrimaryKeyAction : NamedDbActionBase, IQualifiedName
	{
		private bool flag;

		private List<string> columns;

		private string primaryText;

		private string secondaryText;

		private string tertiaryText;

		protected PrimaryKeyAction()
			: base(DbActionKind.PrimaryKey)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static PrimaryKeyAction Create()
		{
			return new PrimaryKeyAction();
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}

		/// <summary>
		/// Returns the stored list reference, so a caller's edits change this action's columns. It
		/// is null until SetColumns runs.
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
