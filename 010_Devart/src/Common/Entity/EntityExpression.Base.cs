/*
 * Base of the provider's own expression model: the node kinds, the root node EntityExpression with
 * its several visitor entry points (the node files were written against different entry names, so
 * the root routes each name to the one dispatch the SQL generator uses), the typed, unary and
 * binary bases, and the visitor contracts IResultVisitor and IExpressionRewriter.
 */
using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Kinds of the provider's expression nodes: EF's kinds plus the provider's own (In, Sql, SkipTake...).
  /// </summary>
  internal enum DbExpressionKind
  {
    All, And, Any, Case, Cast, Constant, CrossApply, CrossJoin, Deref, Distinct, Divide, Element, EntityRef,
    Equals, Except, Filter, FullOuterJoin, Function, GreaterThan, GreaterThanOrEquals, GroupBy, InnerJoin,
    Intersect, IsEmpty, IsNull, IsOf, IsOfOnly, LeftOuterJoin, LessThan, LessThanOrEquals, Like, Limit, Minus,
    Modulo, Multiply, NewInstance, Not, NotEquals, Null, OfType, OfTypeOnly, Or, OuterApply, ParameterReference,
    Plus, Project, Property, Ref, RefKey, RelationshipNavigation, Scan, Skip, Sort, Treat, UnaryMinus, UnionAll,
    VariableReference,
    In, Sql, SkipTake, Exists, Tuple, Subquery, Rowset, OrderBy, Range, Returning, ServerVersion, Argument, Column, Other
  }

  /// <summary>
  /// Which part of a query the translator is in; some rewrites apply only inside a filter predicate.
  /// </summary>
  internal enum ExpressionVisitState
  {
    None,
    Filter,
    Projection,
    Sort,
    GroupBy,
    Modification
  }

  /// <summary>
  /// Typed view of a node: its EDM primitive kind and the provider-specific database type (0 = unset).
  /// </summary>
  internal interface ColumnInfo
  {
    PrimitiveTypeKind PrimitiveTypeKind { get; set; }
    int DatabaseSpecificType { get; set; }
  }

  /// <summary>
  /// Root of the expression model. Dispatch goes through Accept&lt;TResult&gt;; the other entry names
  /// (AcceptResultVisitor, AcceptTypedVisitor, AcceptVisitor, Rewrite, AcceptTransformer) lead to it.
  /// </summary>
  internal abstract class EntityExpression
  {
    private DbExpressionKind expressionKind;

    protected EntityExpression(DbExpressionKind kind)
    {
      expressionKind = kind;
    }

    protected EntityExpression(System.Data.Common.CommandTrees.DbExpressionKind kind)
      : this((DbExpressionKind)Enum.Parse(typeof(DbExpressionKind), kind.ToString()))
    {
    }

    public DbExpressionKind ExpressionKind
    {
      get { return expressionKind; }
      set { expressionKind = value; }
    }

    /// <summary>
    /// True when the node is of one of the given kinds.
    /// </summary>
    public bool In(params DbExpressionKind[] kinds)
    {
      return Array.IndexOf(kinds, expressionKind) >= 0;
    }

    public bool IsKind(DbExpressionKind kind)
    {
      return expressionKind == kind;
    }

    public virtual TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return AcceptResultVisitor(visitor);
    }

    public virtual TResult AcceptResultVisitor<TResult>(IResultVisitor<TResult> visitor)
    {
      return AcceptTypedVisitor(visitor);
    }

    public virtual TResult AcceptTypedVisitor<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.VisitOther(this);
    }

    public virtual void Accept(ExpressionVisitor visitor)
    {
      AcceptVisitor(visitor);
    }

    public virtual void AcceptVisitor(ExpressionVisitor visitor)
    {
      visitor.VisitExpression(this);
    }

    public virtual EntityExpression Rewrite(IExpressionRewriter rewriter)
    {
      return Accept(rewriter);
    }

    public virtual EntityExpression Accept(IExpressionRewriter rewriter)
    {
      return AcceptTransformer(rewriter);
    }

    public virtual EntityExpression AcceptTransformer(IExpressionRewriter rewriter)
    {
      return this;
    }
  }

  /// <summary>
  /// A node with a primitive type and a database-specific type.
  /// </summary>
  internal abstract class TypedExpression : EntityExpression, ColumnInfo
  {
    /// <summary>
    /// Database-specific type "unset".
    /// </summary>
    public const int DefaultSize = 0;

    private PrimitiveTypeKind typeKind;
    private int databaseSpecificType;
    private int valueLength = -1;

    protected TypedExpression(DbExpressionKind kind, PrimitiveTypeKind typeKind, int databaseType)
      : base(kind)
    {
      this.typeKind = typeKind;
      this.databaseSpecificType = databaseType;
    }

    public PrimitiveTypeKind PrimitiveTypeKind
    {
      get { return typeKind; }
      set { typeKind = value; }
    }

    public PrimitiveTypeKind TypeKind
    {
      get { return typeKind; }
      set { typeKind = value; }
    }

    public int DatabaseSpecificType
    {
      get { return databaseSpecificType; }
      set { databaseSpecificType = value; }
    }

    public int ProviderDbType
    {
      get { return databaseSpecificType; }
      set { databaseSpecificType = value; }
    }

    /// <summary>
    /// Length facet of the value, -1 when the type has none.
    /// </summary>
    public int ValueLength
    {
      get { return valueLength; }
      set { valueLength = value; }
    }

    public bool IsUnicode { get; set; }
    public bool IsFixedLength { get; set; }
    public byte Precision { get; set; }
    public byte Scale { get; set; }
  }

  /// <summary>
  /// A node with one operand.
  /// </summary>
  internal abstract class UnaryExpression : EntityExpression
  {
    private EntityExpression argument;

    protected UnaryExpression(DbExpressionKind kind, EntityExpression argument)
      : base(kind)
    {
      this.argument = argument;
    }

    public EntityExpression Argument
    {
      get { return argument; }
      set { argument = value; }
    }

    public EntityExpression Value
    {
      get { return argument; }
      set { argument = value; }
    }
  }

  /// <summary>
  /// Comparison or logical node with a left and a right operand.
  /// </summary>
  internal class BinaryExpression : EntityExpression
  {
    private EntityExpression left;
    private EntityExpression right;

    public BinaryExpression(DbExpressionKind kind, EntityExpression left, EntityExpression right)
      : base(kind)
    {
      this.left = left;
      this.right = right;
    }

    public EntityExpression Left
    {
      get { return left; }
      set { left = value; }
    }

    public EntityExpression Right
    {
      get { return right; }
      set { right = value; }
    }

    public EntityExpression GetLeft()
    {
      return left;
    }

    public EntityExpression GetRight()
    {
      return right;
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }

    public override EntityExpression Rewrite(IExpressionRewriter rewriter)
    {
      return rewriter.Visit(this);
    }
  }

  /// <summary>
  /// Base of the logical connectives (AND).
  /// </summary>
  internal abstract class LogicalBinaryExpression : BinaryExpression
  {
    protected LogicalBinaryExpression(DbExpressionKind kind, EntityExpression left, EntityExpression right)
      : base(kind, left, right)
    {
    }
  }
}
