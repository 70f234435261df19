/*
 * Extends the base walker: nodes whose j() is null are skipped, the node that is p().c() resolves
 * to context.c(), and each visit adds a flagged pass and nested visits.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class NodeWalker : Walker
	{
		public NodeWalker(bool option, ParseContext context)
			: base(option, context)
		{
		}

		protected override bool ShouldSkip(SyntaxNode node)
		{
			return base.ShouldSkip(node)
				|| node.j() == null;
		}

		protected override SyntaxNode ResolveTarget(ParseContext context, SyntaxNode node)
		{
			if (ReferenceEquals(node, this.p().c()))
			{
				return context.c();
			}
			return base.ResolveTarget(context, node);
		}

		protected override void VisitNode(VisitContext context, SyntaxNode node, string path, VisitOptions options)
		{
			base.VisitNode(context, node, path, options);
			if ((node.l() & NodeFlags.f) != 0)
			{
				this.c(context, node, path, options);
			}

			if (node.i() == 8 && node.s())
			{
				// Recursing through this override gives each yielded node the same flag check and
				// nesting, and reuses the parent's path unchanged.
				foreach (var x in node.p())
				{
					this.VisitNode(context, x, path, options);
				}
			}
		}
	}
}
