/*
 * Walks syntax nodes on top of the base walker, skipping unterminated commands, swapping the batch
 * root for a new SQL command, and recursing into DML script children.
 */
using VelneNo.Syntax;
using VelneNo.Syntax.LanguageFeatures;
using VelneNo.Internal;
using VelneNo.Common;
using Devart.SSIS.DB2;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Represents DB2 parser.
	/// </summary>
	internal class SyntaxTreeWalker : NodeWalkerBase
	{
		#region Public constructor

		public SyntaxTreeWalker(bool bSqlMode, SyntaxContext script)
			: base(bSqlMode, script)
		{

		}
		#endregion

		#region Protected methods
		protected override bool IsExcluded(SyntaxNode command)
		{
			// A command with no terminator is skipped even when the base walker would keep it.
			return base.IsExcluded(command) || command.Terminator == null;
		}

		protected override SyntaxNode ResolveRoot(SyntaxContext script, SyntaxNode rootcommand)
		{
			// Reference comparison, so only that exact batch command instance is replaced.
			if ((object)rootcommand == (object)this._languageModel.SqlBatchCommand)
			{
				return script.CreateSqlCommand();
			}
			else
				return base.ResolveRoot(script, rootcommand);
		}

		protected override void VisitNode(EmitContext contentblock, SyntaxNode command, string text, NodeOptions token)
		{
			base.VisitNode(contentblock, command, text, token);
		
			if ((command.Behaviors & NodeFlags.AllowCasing) != 0)
			{
				AddTokenPostProcessingForCasing(contentblock, command, text, token);
			}

			// Children reuse the same block, text and options; recursion stops at nodes that
			// aren't DML scripts or have no children.
			if (command.CommandType == CommandType.SqlDmlScript && command.HasChildren)
			{
				foreach (SyntaxNode commands in command.Children)
				{
					VisitNode(contentblock, commands, text, token);
				}
			}	
		}
		#endregion
	}
}
