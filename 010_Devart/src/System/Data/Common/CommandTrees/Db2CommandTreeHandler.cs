/*
 * Adapts the shared command tree handling to DB2 by giving the base class a
 * Db2ExpressionTranslator built over the same provider manifest.
 */
namespace System.Data.Common.CommandTrees
{
	using System.Data.Common.CommandTrees;
	using System.Data.Common.CommandTrees.ExpressionBuilder;
	using System.Data.Metadata.Edm;
	using System.Diagnostics.CodeAnalysis;
	using Devart.Common.Entity;
	using Devart.Data.DB2.Entity;

	internal class Db2CommandTreeHandler : CommandTreeHandlerBase
	{
		public Db2CommandTreeHandler(DB2ProviderServices manifest)
			: base(manifest)
		{
		}

		protected override ExpressionTranslatorBase GetTranslator()
		{
			// A new translator is created on each call.
			return new Db2ExpressionTranslator(Manifest);
		}
	}
}
