/*
 * Describes an index database action as three text parts, which IQualifiedName exposes as its
 * first, second and third parts. It has no column list of its own. Instances are meant to come
 * from DbActionFactory, and Accept dispatches to the visitor's Visit overload for this type.
 */
using System;

namespace Devart.Common.Entity
{
	internal class IndexAction : NamedDbActionBase, IQualifiedName
	{
		private string primaryText;

		private string secondaryText;

		private string tertiaryText;

		protected IndexAction()
			: base(DbActionKind.Index)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static IndexAction Create()
		{
			return new IndexAction();
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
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
