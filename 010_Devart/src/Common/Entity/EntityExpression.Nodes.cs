/*
 * The remaining nodes of the provider's expression model that the translator, the SQL generator and
 * the batch executor build: values, columns, variables, limits, set operations, joins, sub-queries
 * and the aggregate call. Each dispatches to its own Visit overload of IResultVisitor.
 */
using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A literal value with its type (a constant, or a parameter value inlined by the batch executor).
  /// </summary>
  internal class ArgumentExpression : TypedExpression, LiteralValue
  {
    private object value;

    public ArgumentExpression(object value, PrimitiveTypeKind kind, int databaseType)
      : base(DbExpressionKind.Constant, kind, databaseType)
    {
      this.value = value;
    }

    public object Value
    {
      get { return value; }
      set { this.value = value; }
    }

    int LiteralValue.StoreType
    {
      get { return DatabaseSpecificType; }
    }

    public PrimitiveTypeKind GetPrimitiveKind()
    {
      return PrimitiveTypeKind;
    }

    public int GetDatabaseType()
    {
      return DatabaseSpecificType;
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// A constant of the command tree.
  /// </summary>
  internal class ConstantExpression : ArgumentExpression
  {
    public ConstantExpression(object value, PrimitiveTypeKind kind, int databaseType)
      : base(value, kind, databaseType)
    {
    }
  }

  /// <summary>
  /// A reference to a bound variable (an extent alias of the query).
  /// </summary>
  internal class VariableReferenceExpression : EntityExpression
  {
    private string variableName;

    public VariableReferenceExpression(string variableName)
      : base(DbExpressionKind.VariableReference)
    {
      this.variableName = variableName;
    }

    public string VariableName
    {
      get { return variableName; }
      set { variableName = value; }
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// A column of a row source by name.
  /// </summary>
  internal class ColumnExpression : TypedExpression
  {
    public ColumnExpression(string name, PrimitiveTypeKind kind, int databaseType)
      : base(DbExpressionKind.Column, kind, databaseType)
    {
      Name = name;
    }

    public string Name { get; set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// An expression bound to a variable name: the input of a filter, projection, sort or join.
  /// </summary>
  internal class ExpressionBinding
  {
    public ExpressionBinding(EntityExpression expression, string variableName)
    {
      Expression = expression;
      VariableName = variableName;
    }

    public EntityExpression Expression { get; set; }
    public string VariableName { get; set; }
  }

  /// <summary>
  /// One sort key.
  /// </summary>
  internal class SortKey
  {
    public SortKey(EntityExpression expression, bool ascending, string collation)
    {
      Expression = expression;
      Ascending = ascending;
      Collation = collation;
    }

    public EntityExpression Expression { get; set; }
    public bool Ascending { get; set; }
    public string Collation { get; set; }
  }

  /// <summary>
  /// Node with one bound input (project, sort, distinct, element, skip...). The kind tells which.
  /// </summary>
  internal class RowsetExpression : EntityExpression
  {
    public RowsetExpression(DbExpressionKind kind, ExpressionBinding input)
      : base(kind)
    {
      Input = input;
      SortOrder = new List<SortKey>();
    }

    public ExpressionBinding Input { get; set; }
    public EntityExpression Projection { get; set; }
    public List<SortKey> SortOrder { get; private set; }
    public EntityExpression Count { get; set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// ORDER BY over a bound input.
  /// </summary>
  internal class OrderByExpression : RowsetExpression
  {
    public OrderByExpression(ExpressionBinding input)
      : base(DbExpressionKind.Sort, input)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Source of a Skip: the input ordered by its keys, with the count to skip.
  /// </summary>
  internal class SkipSource : RowsetExpression
  {
    public SkipSource(ExpressionBinding input)
      : base(DbExpressionKind.Skip, input)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// A single-argument set node: ELEMENT, DISTINCT, IS EMPTY (EXISTS), or an un-nested collection.
  /// </summary>
  internal class ElementExpression : UnaryExpression
  {
    public ElementExpression(DbExpressionKind kind, EntityExpression argument)
      : base(kind, argument)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// EXISTS (sub-query); IS EMPTY is NOT EXISTS.
  /// </summary>
  internal class ExistsExpression : UnaryExpression
  {
    public ExistsExpression(EntityExpression argument)
      : base(DbExpressionKind.Exists, argument)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// A nested query used as a value.
  /// </summary>
  internal class SubqueryExpression : UnaryExpression
  {
    public SubqueryExpression(EntityExpression argument)
      : base(DbExpressionKind.Subquery, argument)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Row-limiting node (TOP/FETCH FIRST n ROWS).
  /// </summary>
  internal class LimitExpression : EntityExpression
  {
    public LimitExpression(EntityExpression argument, EntityExpression limit, bool withTies)
      : base(DbExpressionKind.Limit)
    {
      Argument = argument;
      Limit = limit;
      WithTies = withTies;
    }

    public EntityExpression Argument { get; set; }
    public EntityExpression Limit { get; set; }
    public bool WithTies { get; set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// CASE WHEN ... THEN ... ELSE ... END.
  /// </summary>
  internal class CaseExpression : TypedExpression
  {
    public CaseExpression(List<EntityExpression> when, List<EntityExpression> then, EntityExpression @else, PrimitiveTypeKind kind, int databaseType)
      : base(DbExpressionKind.Case, kind, databaseType)
    {
      When = when;
      Then = then;
      Else = @else;
    }

    public List<EntityExpression> When { get; private set; }
    public List<EntityExpression> Then { get; private set; }
    public EntityExpression Else { get; set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Arithmetic (+ - * / % and unary minus) over typed arguments.
  /// </summary>
  internal class ArithmeticExpression : TypedExpression
  {
    public ArithmeticExpression(DbExpressionKind kind, List<EntityExpression> arguments, PrimitiveTypeKind typeKind, int databaseType)
      : base(kind, typeKind, databaseType)
    {
      Arguments = arguments;
    }

    public List<EntityExpression> Arguments { get; private set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Two-input set or join node; the subclasses name the operator.
  /// </summary>
  internal abstract class SetOperationExpression : EntityExpression
  {
    protected SetOperationExpression(DbExpressionKind kind, EntityExpression left, EntityExpression right)
      : base(kind)
    {
      Left = left;
      Right = right;
    }

    public EntityExpression Left { get; set; }
    public EntityExpression Right { get; set; }
  }

  internal class IntersectExpression : SetOperationExpression
  {
    public IntersectExpression(EntityExpression left, EntityExpression right)
      : base(DbExpressionKind.Intersect, left, right)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  internal class ExceptExpression : SetOperationExpression
  {
    public ExceptExpression(EntityExpression left, EntityExpression right)
      : base(DbExpressionKind.Except, left, right)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// UNION ALL.
  /// </summary>
  internal class UnionAllExpression : SetOperationExpression
  {
    public UnionAllExpression(EntityExpression left, EntityExpression right)
      : base(DbExpressionKind.UnionAll, left, right)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Join of bound inputs; the kind is InnerJoin, LeftOuterJoin, FullOuterJoin or CrossJoin.
  /// </summary>
  internal class JoinExpression : EntityExpression
  {
    public JoinExpression(DbExpressionKind kind, List<ExpressionBinding> inputs, EntityExpression condition)
      : base(kind)
    {
      Inputs = inputs;
      Condition = condition;
    }

    public List<ExpressionBinding> Inputs { get; private set; }
    public EntityExpression Condition { get; set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  internal class CrossJoinExpression : JoinExpression
  {
    public CrossJoinExpression(List<ExpressionBinding> inputs)
      : base(DbExpressionKind.CrossJoin, inputs, null)
    {
    }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// GROUP BY: the input, the keys and the aggregates, each with its output name.
  /// </summary>
  internal class GroupByExpression : EntityExpression
  {
    public GroupByExpression(ExpressionBinding input, string groupVariableName)
      : base(DbExpressionKind.GroupBy)
    {
      Input = input;
      GroupVariableName = groupVariableName;
      Keys = new List<KeyValuePair<string, EntityExpression>>();
      Aggregates = new List<KeyValuePair<string, AggregateCall>>();
    }

    public ExpressionBinding Input { get; set; }
    public string GroupVariableName { get; set; }
    public List<KeyValuePair<string, EntityExpression>> Keys { get; private set; }
    public List<KeyValuePair<string, AggregateCall>> Aggregates { get; private set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// An aggregate call of a GROUP BY: the function name, its arguments and DISTINCT.
  /// </summary>
  internal class AggregateCall
  {
    public AggregateCall(string functionName, bool isCanonical, List<EntityExpression> arguments, bool distinct)
    {
      FunctionName = functionName;
      IsCanonical = isCanonical;
      Arguments = arguments;
      Distinct = distinct;
    }

    public string FunctionName { get; private set; }
    public bool IsCanonical { get; private set; }
    public List<EntityExpression> Arguments { get; private set; }
    public bool Distinct { get; private set; }
  }

  /// <summary>
  /// Row constructor of several values (a key tuple).
  /// </summary>
  internal class TupleExpression : EntityExpression
  {
    public TupleExpression(List<EntityExpression> items)
      : base(DbExpressionKind.Tuple)
    {
      Items = items;
    }

    public List<EntityExpression> Items { get; private set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// OR of the predicates of merged deletes: each row matches its own predicate.
  /// </summary>
  internal class AndNode : BinaryExpression
  {
    public AndNode(EntityExpression left, EntityExpression right)
      : base(DbExpressionKind.Or, left, right)
    {
    }
  }

  /// <summary>
  /// The server version a command tree was built for; carried so the generator can consult it.
  /// </summary>
  internal class ServerVersionExpression : EntityExpression
  {
    public ServerVersionExpression(VersionInfo version)
      : base(DbExpressionKind.ServerVersion)
    {
      Version = version;
    }

    public VersionInfo Version { get; private set; }
  }

  /// <summary>
  /// A command tree node that the provider cannot translate.
  /// </summary>
  internal class UnsupportedExpression : EntityExpression
  {
    public UnsupportedExpression(string description)
      : base(DbExpressionKind.Other)
    {
      Description = description;
    }

    public string Description { get; private set; }

    public override TResult Accept<TResult>(IResultVisitor<TResult> visitor)
    {
      throw new NotSupportedException(Description);
    }
  }
}
