/*
 * An expression node for a SQL LIKE test with an input, a pattern and an optional escape, plus a
 * negation flag and a comparison level, and a result type of bool. Nodes are built only through
 * Create, which starts them un-negated at LevelKind.Low; the setters change them afterwards.
 * Visiting copies the node when any child changes. The operator overloads exist so that such uses
 * in C# code fail at compile time.
 */
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal class LikeExpression : DbExpressionBase
  {
    private Expression argument = (Expression) null;
    private Expression pattern = (Expression) null;
    private Expression escape = (Expression) null;
    private bool isNegated = false;
    private LevelKind comparison = LevelKind.Low;
    private const string OperatorUsageMessage = "Do not use this operator in code.";

    /// <summary>
    /// Private, so Create is the only way to build one. The last two values are fixed by Create and
    /// change later only through SetIsNegated and SetComparison.
    /// </summary>
    private LikeExpression(Expression input, Expression pattern, Expression escape, LevelKind comparison, bool not)
      : base(DbExpressionKind.Like)
    {
      this.SetArgument(input);
      this.SetPattern(pattern);
      this.SetEscape(escape);
      this.SetIsNegated(not);
      this.SetComparison(comparison);
    }

    /// <summary>
    /// The escape may be null. ExpressionVisitor.Visit returns null for a null node, so a null
    /// escape stays null during VisitChildren and on its own never forces a copy.
    /// </summary>
    public static LikeExpression Create(Expression input, Expression pattern, Expression escape)
    {
      return new LikeExpression(input, pattern, escape, LevelKind.Low, false);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Expression GetArgument()
    {
      return this.argument;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetArgument(Expression value)
    {
      this.argument = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Expression GetPattern()
    {
      return this.pattern;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetPattern(Expression value)
    {
      this.pattern = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Expression GetEscape()
    {
      return this.escape;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetEscape(Expression value)
    {
      this.escape = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsNegated()
    {
      return this.isNegated;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsNegated(bool value)
    {
      this.isNegated = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public LevelKind GetComparison()
    {
      return this.comparison;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetComparison(LevelKind value)
    {
      this.comparison = value;
    }

    protected override Expression Accept(ExpressionVisitor visitor)
    {
      ArgumentValidator.ThrowIfNull((object) visitor, nameof (visitor));
      IEntityExpressionVisitor local = visitor as IEntityExpressionVisitor;
      if (local != null)
        return local.Visit(this);
      return base.Accept(visitor);
    }

    /// <summary>
    /// All three children are visited before any is replaced, so a visitor sees the original values
    /// throughout. When a child changes, a copy of this node is returned with the new children.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      Expression expression1 = visitor.Visit(this.GetArgument());
      Expression expression2 = visitor.Visit(this.GetPattern());
      Expression expression3 = visitor.Visit(this.GetEscape());
      // Children are compared by reference, so a visitor that returns the same instances leaves
      // this node as it is.
      if (expression1 != this.GetArgument() || expression2 != this.GetPattern() || expression3 != this.GetEscape())
      {
        // MemberwiseClone is shallow. The copy keeps isNegated and comparison and shares any child
        // that did not change, and the original node stays untouched.
        LikeExpression copy = (LikeExpression) this.MemberwiseClone();
        copy.SetArgument(expression1);
        copy.SetPattern(expression2);
        copy.SetEscape(expression3);
        return (Expression) copy;
      }
      return (Expression) this;
    }

    /// <summary>
    /// Fixed to bool whatever the types of the argument and the pattern, since LIKE yields a truth
    /// value.
    /// </summary>
    public override System.Type Type
    {
      get
      {
        return typeof (bool);
      }
    }

    /// <summary>
    /// Each operator carries Obsolete with error set to true, so any use in C# source is a compile
    /// error. The NotSupportedException body is reached only through calls the compiler does not
    /// check, such as reflection.
    /// </summary>
    [System.Obsolete("Do not use this operator in code.", true)]
    public static LikeExpression operator &(LikeExpression first, LikeExpression second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static LikeExpression operator &(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static LikeExpression operator |(LikeExpression first, LikeExpression second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static LikeExpression operator |(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// C# requires == and != to be declared together, and likewise &lt; with &gt;, &lt;= with &gt;=
    /// and true with false, so each operator here has its partner.
    /// </summary>
    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator ==(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator !=(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator <(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator >(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator <=(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator >=(LikeExpression first, bool second)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator true(LikeExpression expr)
    {
      throw new System.NotSupportedException();
    }

    [System.Obsolete("Do not use this operator in code.", true)]
    public static bool operator false(LikeExpression expr)
    {
      throw new System.NotSupportedException();
    }
  }
}
