/*
 * A leaf expression for SQL NULL that carries a primitive kind, a size and optionally a CLR type.
 * Without a CLR type, TypedExpression.Type derives the type from the kind, or falls back to object
 * when the kind is Default.
 */
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal class NullExpression : TypedExpression
  {
    public NullExpression()
      : this(PrimitiveTypeKind.Default, TypedExpression.DefaultSize)
    {
    }

    public NullExpression(PrimitiveTypeKind kind)
      : this(kind, TypedExpression.DefaultSize)
    {
    }

    public NullExpression(PrimitiveTypeKind kind, int size)
      : base(DbExpressionKind.Null, kind, size, (System.Type) null)
    {
    }

    public NullExpression(PrimitiveTypeKind kind, int size, System.Type clrType)
      : base(DbExpressionKind.Null, kind, size, clrType)
    {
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
    /// It has no children, so visiting returns the node itself.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      return (Expression) this;
    }
  }
}
