/*
 * Describes a sequence database action with a name and a flag. Instances are meant to come from
 * DbActionFactory, and Accept dispatches to the visitor's Visit overload for this type.
 */
using System;

namespace Devart.Common.Entity
{
	internal class SequenceAction : SimpleDbActionBase
	{
		private bool flag;

		private string name;

		protected SequenceAction()
			: base(DbActionKind.Sequence)
		{
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static SequenceAction Create()
		{
			return new SequenceAction();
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

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}
	}
}
