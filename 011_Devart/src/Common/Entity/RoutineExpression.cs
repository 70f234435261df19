/*
 * A FunctionExpression subclass that also carries a schema and four column flags exposed through
 * IColumnOptions. Create builds a node from a schema-side name, a function name and a primitive
 * kind, with the isPrimary field set; Ordinal() gives an empty node. GetQualifiedName joins the
 * schema and the name with a dot. Visiting writes each visited argument back into the argument
 * list and returns the same node.
 */
using System.Linq.Expressions;
using System;

namespace Devart.Common.Entity
{
  internal class RoutineExpression : FunctionExpression, IColumnOptions, IAliasedSource, IKindedValue
  {
    private string schema = (string) null;
    private bool isNullable = false;
    private bool isIdentity = false;
    private bool isComputed = false;
    private bool isPrimary = false;

    private RoutineExpression()
    {
    }

    /// <summary>
    /// This first runs FunctionExpression's parameterless constructor, so the argument list starts
    /// empty and the empty name is then replaced by columnName. The first argument goes to the
    /// schema field, and the kind is set through TypedExpression's PrimitiveKind setter inherited
    /// by FunctionExpression.
    /// </summary>
    private RoutineExpression(string name, string columnName, PrimitiveTypeKind kind)
    {
      this.SetSchema(name);
      this.SetFunctionName(columnName);
      ((FunctionExpression) this).PrimitiveKind(kind);
      this.SetIsPrimary(true);
    }

    /// <summary>
    /// Uses FunctionExpression's parameterless constructor, so the node has an empty name, an empty
    /// argument list, Default kind and every flag false.
    /// </summary>
    public static RoutineExpression Ordinal()
    {
      return new RoutineExpression();
    }

    /// <summary>
    /// All three overloads end in the same private constructor with clrMemberName, columnName and
    /// kind.
    /// </summary>
    public static RoutineExpression Create(string clrMemberName, string columnName, PrimitiveTypeKind kind, System.Type type, bool isEntityIdentity)
    {
      return new RoutineExpression(clrMemberName, columnName, kind);
    }

    public static RoutineExpression Create(string clrMemberName, string columnName, PrimitiveTypeKind kind, System.Type type)
    {
      return new RoutineExpression(clrMemberName, columnName, kind);
    }

    public static RoutineExpression Create(string clrMemberName, string columnName, PrimitiveTypeKind kind)
    {
      return new RoutineExpression(clrMemberName, columnName, kind);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetSchema()
    {
      return this.schema;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetSchema(string value)
    {
      this.schema = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsNullable()
    {
      return this.isNullable;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsNullable(bool value)
    {
      this.isNullable = value;
    }

    void IColumnOptions.SetIsPrimary(bool value)
    {
      this.SetIsNullable(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsNullable()
    {
      return this.isIdentity;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsIdentity(bool value)
    {
      this.isIdentity = value;
    }

    void IColumnOptions.SetIsNullable(bool value)
    {
      this.SetIsIdentity(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsIdentity()
    {
      return this.isComputed;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsComputed(bool value)
    {
      this.isComputed = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsUnique()
    {
      return this.isPrimary;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsPrimary(bool value)
    {
      this.isPrimary = value;
    }

    void IColumnOptions.SetIsIdentity(bool value)
    {
      this.SetIsPrimary(value);
    }

    /// <summary>
    /// A schema of "sales" and a name of "total" give sales.total. Concatenation turns a null part
    /// into an empty string, so a null schema gives .total.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string GetQualifiedName()
    {
      return this.AsColumnOptions().GetSchema() + "." + this.AsColumnOptions().Alias();
    }

    string IColumnOptions.GetQualifiedName()
    {
      return this.GetQualifiedName();
    }

    [System.Runtime.CompilerServices.SpecialName]
    private IColumnOptions AsColumnOptions()
    {
      return (IColumnOptions) this;
    }

    /// <summary>
    /// Sent to the visitor's FunctionExpression overload, the same one that other function nodes
    /// reach.
    /// </summary>
    protected override Expression Accept(ExpressionVisitor visitor)
    {
      ArgumentValidator.ThrowIfNull((object) visitor, nameof (visitor));
      IEntityExpressionVisitor local = visitor as IEntityExpressionVisitor;
      if (local != null)
        return local.Visit((FunctionExpression) this);
      return base.Accept(visitor);
    }

    /// <summary>
    /// Each argument is visited and stored back at its index, so the node changes in place and the
    /// same instance is returned.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      for (int index = 0; index < this.AsColumnOptions().Expressions().Count; ++index)
      {
        System.Linq.Expressions.Expression expression = this.AsColumnOptions().Expressions()[index];
        this.AsColumnOptions().Expressions()[index] = visitor.Visit(expression);
      }
      return (Expression) this;
    }
  }
}
