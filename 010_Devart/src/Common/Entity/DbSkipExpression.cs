/*
 * Holds an input binding, a list of sort clauses and a count expression under the Skip expression
 * kind. It hands itself to visitors, function visitors and rewriters through the Accept overloads.
 */
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Collections.Generic;
using ExpressionType = System.Data.Common.CommandTrees.DbExpressionKind;

namespace Devart.Common.Entity
{
    internal class DbSkipExpression : DbExpression
    {
        private DbExpressionBinding argument;
        private List<DbSortClause> sortOrder;
        private DbExpression count;

        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public DbSkipExpression(DbExpressionBinding argument, List<DbSortClause> sortOrder, DbExpression count)
            : base(ExpressionType.Skip)
        {
            this.Argument = argument;
            this.SortOrder = sortOrder;
            this.Count = count;
        }

        public DbExpressionBinding Argument
        {
            get { return argument; }
            set { argument = value; }
        }

        public List<DbSortClause> SortOrder
        {
            get { return sortOrder; }
            // Only the constructor sets the list, but callers can still change its contents
            // through the getter.
            private set { sortOrder = value; }
        }

        public DbExpression Count
        {
            get { return count; }
            set { count = value; }
        }

        public override void Accept(DbExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResult Accept<TResult>(DbExpressionFunctionVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression Accept(DbExpressionRewriter rewriter)
        {
            // The caller gets back whatever expression the rewriter's Visit returns for this node.
            return rewriter.Visit(this);
        }
    }
}
