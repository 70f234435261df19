/*
 * A leaf expression that names a command parameter. It carries a primitive kind, size and CLR type
 * from TypedExpression, plus a slot mode, replaceable and quoted flags and an optional type
 * mapping.
 */
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal class ParameterExpression2 : TypedExpression
  {
    private string parameterName = (string) null;
    private SlotKind mode;
    private bool isReplaceable = false;
    private bool isQuoted = false;
    private DevartTypeMapping mapping = (DevartTypeMapping) null;

    /// <summary>
    /// Only the name is set here. Mode keeps the default SlotKind value, both flags stay false and
    /// Mapping stays null until assigned.
    /// </summary>
    public ParameterExpression2(string parameterName, PrimitiveTypeKind kind, int size, System.Type clrType)
      : base(DbExpressionKind.ParameterReference, kind, size, clrType)
    {
      this.ParameterName = parameterName;
    }

    public string ParameterName
    {
      get
      {
        return this.parameterName;
      }
      set
      {
        this.parameterName = value;
      }
    }

    public SlotKind Mode
    {
      get
      {
        return this.mode;
      }
      set
      {
        this.mode = value;
      }
    }

    public bool IsReplaceable
    {
      get
      {
        return this.isReplaceable;
      }
      set
      {
        this.isReplaceable = value;
      }
    }

    public bool IsQuoted
    {
      get
      {
        return this.isQuoted;
      }
      set
      {
        this.isQuoted = value;
      }
    }

    /// <summary>
    /// Holds a DevartTypeMapping, whose GenerateNonNullSqlLiteral renders a value by its kind; null
    /// when none was assigned.
    /// </summary>
    public DevartTypeMapping Mapping
    {
      get
      {
        return this.mapping;
      }
      set
      {
        this.mapping = value;
      }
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
    /// It has no child expressions, so the node returns itself.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      return (Expression) this;
    }
  }
}
