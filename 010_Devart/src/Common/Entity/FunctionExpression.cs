/*
 * Abstract base for function-call nodes of kind Function. It keeps a label string, the argument
 * list as its children, and an optional NewInstanceExpression exposed as SchemaName. The label can
 * be written through SetTableName or through IChildExpressions.SetLabel, and both store the field
 * that Label() returns. Visitors reach it through VisitFunction.
 */
using System.Collections.Generic;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
    abstract class FunctionExpression : TypedExpression, IChildExpressions, ColumnInfo
    {
        private string label;
        private NewInstanceExpression schemaName;

        /// <summary>
        /// The default name is an empty string and the argument list is new and empty, so
        /// Children() is not null on this path.
        /// </summary>
        protected FunctionExpression() : this("", new List<EntityExpression>(), PrimitiveTypeKind.Default, DefaultSize)
        {
        }
        
        protected FunctionExpression(string name, List<EntityExpression> args) : this(name, args, PrimitiveTypeKind.Default, DefaultSize)
        {
        }

        protected FunctionExpression(string name, List<EntityExpression> args, PrimitiveTypeKind kind, int type) : base(DbExpressionKind.Function, kind, type)
        {
            this.SetTableName(name);
            // The argument list is kept by reference, so changes to the caller's list show up in
            // Children().
            this.children = args;
        }

        public string Label()
        {
            return label;
        }

        public void SetTableName(string value)
        {
            label = value;
        }

        /// <summary>
        /// The explicit interface method routes to SetTableName, so a label set through
        /// IChildExpressions is the one Label() reads.
        /// </summary>
        void IChildExpressions.SetLabel(string value)
        {
            SetTableName(value);
        }

        private List<EntityExpression> children;

        public List<EntityExpression> Children()
        {
            return children;
        }

        public NewInstanceExpression SchemaName
        {
            get { return schemaName; }
        }

        /// <summary>
        /// This is the only way to set SchemaName; until it is called, SchemaName is null.
        /// </summary>
        public void ReturnExpression(NewInstanceExpression value)
        {
            schemaName = value;
        }

        private IChildExpressions ChildExpressions
        {
            get { return this; }
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitFunction(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitFunction(this);
        }
    }
}
