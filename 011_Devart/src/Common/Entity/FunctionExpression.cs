/*
 * A base expression node for a named call with an argument list, built on TypedExpression so it
 * also carries a primitive kind and a size. The name is read with Alias and written with
 * SetFunctionName or through IAliasedSource. Accept hands the node to an IEntityExpressionVisitor,
 * and the base VisitChildren does not walk the arguments.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal abstract class FunctionExpression : TypedExpression, IAliasedSource, IKindedValue
  {
    private string name = (string) null;
    private List<Expression> expressions = (List<Expression>) null;

    /// <summary>
    /// The empty name and fresh list mean a default-built node holds neither a null name nor a null
    /// argument list.
    /// </summary>
    protected FunctionExpression()
      : this("", new List<Expression>(), PrimitiveTypeKind.Default, TypedExpression.DefaultSize)
    {
    }

    protected FunctionExpression(string name, List<Expression> args)
      : this(name, args, PrimitiveTypeKind.Default, TypedExpression.DefaultSize)
    {
    }

    protected FunctionExpression(string name, List<Expression> args, PrimitiveTypeKind kind, int size)
      : base(DbExpressionKind.Function, kind, size, (System.Type) null)
    {
      this.SetFunctionName(name);
      this.SetExpressions(args);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Alias()
    {
      return this.name;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFunctionName(string value)
    {
      this.name = value;
    }

    void IAliasedSource.SetName(string value)
    {
      this.SetFunctionName(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public List<Expression> Expressions()
    {
      return this.expressions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetExpressions(List<Expression> value)
    {
      this.expressions = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private IAliasedSource AsAliasedSource()
    {
      return (IAliasedSource) this;
    }

    protected override Expression Accept(ExpressionVisitor visitor)
    {
      ArgumentValidator.ThrowIfNull((object) visitor, nameof (visitor));
      // An IEntityExpressionVisitor gets its typed Visit overload for this node; any other visitor
      // falls back to the base Accept.
      IEntityExpressionVisitor local = visitor as IEntityExpressionVisitor;
      if (local != null)
        return local.Visit(this);
      return base.Accept(visitor);
    }

    /// <summary>
    /// Leaves the arguments unvisited and returns this node; subclasses that visit their arguments
    /// override it.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      return (Expression) this;
    }
  }
}
