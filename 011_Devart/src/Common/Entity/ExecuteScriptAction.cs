/*
 * Carries a script text and a flag for an execute-script action. Unlike the other actions it is
 * sealed and has a public constructor, and Accept dispatches it to the visitor.
 */
namespace Devart.Common.Entity
{
	internal sealed class ExecuteScriptAction : FlaggedDbActionBase
	{
		private string script;

		private bool flag;

		public ExecuteScriptAction()
			: base(DbActionKind.ExecuteScript)
		{
		}

		public string GetScript()
		{
			return this.script;
		}

		public void SetScript(string value)
		{
			this.script = value;
		}

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}

		public override void Accept(IDbActionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
