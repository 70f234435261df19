/*
 * Describes a constraint database action: a boolean flag and three text parts, which
 * IQualifiedName exposes as first, second and third parts. Unlike the index and column-list
 * actions it derives from DbActionBase directly. Creation is meant to go through DbActionFactory,
 * and Accept passes the action to the visitor's matching Visit overload.
 */
using System;

namespace Devart.Common.Entity
{
	internal class ConstraintAction : DbActionBase, IQualifiedName
	{
		private bool flag;

		private string primaryText;

		private string secondaryText;

		private string tertiaryText;

		protected ConstraintAction() : base(DbActionKind.Constraint)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ConstraintAction Create()
		{
			return new ConstraintAction();
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}

		/// <summary>
		/// The flag is false until SetFlag is called.
		/// </summary>
		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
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
