/*
 * Walks syntax nodes for the shared node walker. It skips nodes that have no owner, maps this
 * walker's own root onto the root of the context it is given, and, after the base visit, descends
 * by hand into the children of nodes of kind 8.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ChildNodeVisitor : NodeWalkerBase
    {
        public ChildNodeVisitor(bool recursive, WalkContext context) : base(recursive, context)
        {
        }

        protected override bool ShouldSkip(SyntaxNode node)
        {
            if (!base.ShouldSkip(node))
            {
                // A node the base class already skips stays skipped. Any other node is skipped
                // only when it has no owner.
                return node.GetOwner() == null;
            }
            return true;
        }

        protected override SyntaxNode ResolveNode(WalkContext context, SyntaxNode node)
        {
            // This is a reference comparison, so a node that is equal but a distinct object goes
            // to the base resolution.
            if (object.ReferenceEquals(node, this.GetContext().GetRootNode()))
            {
                return context.GetRootNode();
            }
            return base.ResolveNode(context, node);
        }

        protected override void VisitNode(ReportSink sink, SyntaxNode node, string text, WalkState state)
        {
            base.VisitNode(sink, node, text, state);
            if ((node.GetFlags() & NodeFlags.f) != 0)
            {
                this.VisitFlaggedNode(sink, node, text, state);
            }
            if (node.GetKind() == 8 && node.HasChildren())
            {
                // Each child goes back through this override, so kind-8 nodes nested at any depth
                // are also expanded.
                foreach (SyntaxNode child in node.GetChildren())
                {
                    this.VisitNode(sink, child, text, state);
                }
            }
        }
    }
}
