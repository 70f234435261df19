/*
 * Defines expression-tree nodes (And, IsNull, NewInstance, Not, Null and raw SQL), a column
 * initializer, and the abstract visitor that walks these nodes. Each node has three dispatch
 * methods. Accept(ExpressionVisitor) calls the visitor's method for its kind. Accept<TResult>
 * returns that method's value from an IResultVisitor. Rewrite returns what an IExpressionRewriter
 * gives back for the node. A new node kind therefore needs matching methods on all three visitor
 * shapes. ColumnInitializer pairs a value expression with a name taken either from a stored string
 * or from a variable reference.
 */
using System.Collections.Generic;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
    /// <summary>
    /// Logical binary node of kind And; both operands are passed to the base, and all three
    /// dispatch methods route to VisitAnd.
    /// </summary>
    class AndExpression : LogicalBinaryExpression
    {
        public AndExpression(EntityExpression left, EntityExpression right) : base(DbExpressionKind.And, left, right)
        {
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitAnd(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitAnd(this);
        }

        /// <summary>
        /// The caller gets the rewriter's return value, which may be this node or another one, so
        /// code that rewrites a tree must keep the result.
        /// </summary>
        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitAnd(this);
        }
    }

    abstract partial class ExpressionVisitor
    {
        /// <summary>
        /// Every abstract method must be implemented by each concrete visitor, even for node kinds
        /// it never meets. The node's Accept chooses which one runs by calling it by name.
        /// </summary>
        public abstract void VisitAnd(AndExpression expression);
        public abstract void VisitLike(LikeExpression expression);
        public abstract void VisitOr(BinaryExpression expression);
        public abstract void VisitParameter(ArgumentExpression expression);
        public abstract void VisitServerVersion(ServerVersionExpression expression);
        public abstract void VisitConstant(ConstantExpression expression);
        public abstract void VisitProperty(PropertyExpression expression);
        public abstract void VisitColumn(ColumnExpression expression);
        public abstract void VisitScan(ScanExpression expression);
        public abstract void VisitCast(CastExpression expression);
        public abstract void VisitExpression(EntityExpression expression);
        public abstract void VisitFunction(FunctionExpression expression);
        public abstract void VisitExists(ExistsExpression expression);
        public abstract void VisitIn(InExpression expression);
        public abstract void VisitIsNull(IsNullExpression expression);
        public abstract void VisitCase(CaseExpression expression);
        public abstract void VisitNewInstance(NewInstanceExpression expression);
        public abstract void VisitNot(NotExpression expression);
        public abstract void VisitNull(NullExpression expression);
        public abstract void VisitLimit(LimitExpression expression);
        public abstract void VisitReturning(AndNode expression);
        public abstract void VisitTuple(TupleExpression expression);
        public abstract void VisitSubquery(SubqueryExpression expression);
        public abstract void VisitRowset(RowsetExpression expression);
        public abstract void VisitOrderBy(OrderByExpression expression);
        public abstract void VisitRange(UnionAllExpression expression);
        public abstract void VisitVariable(VariableReferenceExpression expression);
        public abstract void VisitSql(SqlExpression expression);

        // Visits of the nodes that 009's copy of this visitor (ee.cs) holds and this list lacked,
        // in its order; a node file calls the overload named as here (Visit, VisitSkipTake). Each
        // has the throwing default, so a visitor overrides only the nodes it handles.
        public virtual void Visit(BinaryExpression2 expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitCollectionExpression(ArithmeticExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitBindingListExpression(CrossJoinExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitTrimExpression(ElementExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitComparisonExpression(ExceptExpression expression)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Visit is overloaded for three node types, and the compiler picks one from the argument's
        /// static type, so overriding one overload leaves the other two throwing.
        /// </summary>
        public virtual void Visit(FilterExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitSelectExpression(GroupByExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitOrExpression(IntersectExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitInsertExpression(JoinExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void Visit(ParameterReferenceExpression expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitSetOperationExpression(SkipSource expression)
        {
            throw new System.NotSupportedException();
        }

        public virtual void VisitSkipTake(SkipTakeExpression expression)
        {
            throw new System.NotSupportedException();
        }

        protected void ValidateArgument(object argument, string name)
        {
        }

        public virtual void VisitOther(UnsupportedExpression expression)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Unary node of kind IsNull wrapping one argument; dispatch goes to VisitIsNull.
    /// </summary>
    class IsNullExpression : UnaryExpression
    {
        public IsNullExpression(EntityExpression argument) : base(DbExpressionKind.IsNull, argument)
        {
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitIsNull(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitIsNull(this);
        }

        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitIsNull(this);
        }
    }

    /// <summary>
    /// Node that builds a row from a list of column initializers; dispatch goes to
    /// VisitNewInstance.
    /// </summary>
    class NewInstanceExpression : EntityExpression
    {
        /// <summary>
        /// Starts from a new empty list, so on this path Initializers is never null.
        /// </summary>
        public NewInstanceExpression() : this(new List<ColumnInitializer>())
        {
        }

        public NewInstanceExpression(List<ColumnInitializer> columns) : base(DbExpressionKind.NewInstance)
        {
            // The given list is stored as is: a null argument leaves Initializers null, and later
            // changes the caller makes to that list show through here.
            Initializers = columns;
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitNewInstance(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitNewInstance(this);
        }

        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitNewInstance(this);
        }

        /// <summary>
        /// Only the constructors can replace the list, but its contents can still be changed
        /// through the getter.
        /// </summary>
        public List<ColumnInitializer> Initializers
        {
            get { return initializers; }
            private set { initializers = value; }
        }

        List<ColumnInitializer> initializers;
    }

    /// <summary>
    /// Binds a value expression to a name. Each constructor sets either the string name or the
    /// variable reference, and the other stays null.
    /// </summary>
    class ColumnInitializer
    {
        public ColumnInitializer(EntityExpression expression, string variableName)
        {
            this.expression = expression;
            this.variableName = variableName;
        }

        public ColumnInitializer(EntityExpression expression, VariableReferenceExpression variable)
        {
            this.expression = expression;
            this.variable = variable;
        }

        public EntityExpression Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        public VariableReferenceExpression Variable
        {
            get { return variable; }
            set { variable = value; }
        }

        /// <summary>
        /// The name comes from the variable when one is set and falls back to the stored string
        /// otherwise. For example, an initializer built with a variable named "c1" returns "c1". If
        /// Variable is later set to null, the getter returns the string field, which is null unless
        /// VariableName was assigned.
        /// </summary>
        public string VariableName
        {
            get
            {
                if (Variable != null)
                {
                    return Variable.VariableName;
                }
                return variableName;
            }
            set
            {
                // A stored string would be hidden by the variable's name in the getter, so the
                // assignment is refused rather than silently ignored.
                if (Variable != null)
                {
                    throw new System.InvalidOperationException("DbVariableReferenceExpression exists");
                }
                variableName = value;
            }
        }

        string variableName;
        EntityExpression expression;
        VariableReferenceExpression variable;
    }

    /// <summary>
    /// Unary node of kind Not wrapping one argument; dispatch goes to VisitNot.
    /// </summary>
    class NotExpression : UnaryExpression
    {
        public NotExpression(EntityExpression argument) : base(DbExpressionKind.Not, argument)
        {
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitNot(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitNot(this);
        }

        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitNot(this);
        }
    }

    /// <summary>
    /// Typed null literal; dispatch goes to VisitNull.
    /// </summary>
    class NullExpression : TypedExpression
    {
        /// <summary>
        /// Without arguments the kind is PrimitiveTypeKind.Default, and both shorter constructors
        /// use DefaultSize for the int passed to the base.
        /// </summary>
        public NullExpression() : this(PrimitiveTypeKind.Default, DefaultSize)
        {
        }

        public NullExpression(PrimitiveTypeKind kind) : this(kind, DefaultSize)
        {
        }

        public NullExpression(PrimitiveTypeKind kind, int type) : base(DbExpressionKind.Null, kind, type)
        {
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitNull(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitNull(this);
        }

        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitNull(this);
        }
    }

    /// <summary>
    /// Node carrying SQL text, stored exactly as given and replaceable later through SqlText;
    /// dispatch goes to VisitSql.
    /// </summary>
    class SqlExpression : EntityExpression
    {
        public SqlExpression(string sql) : base(DbExpressionKind.Sql)
        {
            this.SqlText = sql;
        }

        public override void Accept(ExpressionVisitor visitor)
        {
            visitor.VisitSql(this);
        }

        public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
        {
            return visitor.VisitSql(this);
        }

        public override EntityExpression Rewrite(IExpressionRewriter rewriter)
        {
            return rewriter.VisitSql(this);
        }

        public string SqlText
        {
            get { return sqlText; }
            set { sqlText = value; }
        }

        string sqlText;
    }

}
