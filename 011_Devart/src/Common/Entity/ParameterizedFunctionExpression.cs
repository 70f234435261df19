/*
 * A function call node that adds a schema, a routine name, a table-function flag and a result type
 * name to FunctionExpression; its arguments are expected to be ParameterExpression2 nodes.
 * Instances come empty from Ordinal() and are filled through the setters or through
 * IParameterizedFunction. Visiting writes each result back into the argument list and returns the
 * same node instead of a copy.
 */
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal sealed class ParameterizedFunctionExpression : FunctionExpression, IParameterizedFunction, IAliasedSource, IKindedValue
  {
    private string schema = (string) null;
    private string name = (string) null;
    private bool isTableFunction = false;
    private string resultType = (string) null;

    private ParameterizedFunctionExpression()
    {
    }

    /// <summary>
    /// The instance comes from FunctionExpression's parameterless constructor, so it has an empty
    /// base name, an empty argument list, Default kind and DefaultSize.
    /// </summary>
    public static ParameterizedFunctionExpression Ordinal()
    {
      return new ParameterizedFunctionExpression();
    }

    /// <summary>
    /// The new modifier hides TypedExpression.GetTypeKind. A call through a TypedExpression
    /// reference returns the primitive kind, while a call on this type returns the schema string.
    /// GetSize and GetClrType below work the same way and return the routine name and the result
    /// type.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public new string GetTypeKind()
    {
      return this.schema;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetSchema(string value)
    {
      this.schema = value;
    }

    void IParameterizedFunction.SetSchema(string value)
    {
      this.SetSchema(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public new string GetSize()
    {
      return this.name;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetName(string value)
    {
      this.name = value;
    }

    void IParameterizedFunction.SetRoutineName(string value)
    {
      this.SetName(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsTableFunction()
    {
      return this.isTableFunction;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsTableFunction(bool value)
    {
      this.isTableFunction = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public new string GetClrType()
    {
      return this.resultType;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetResultType(string value)
    {
      this.resultType = value;
    }

    void IParameterizedFunction.SetResultType(string value)
    {
      this.SetResultType(value);
    }

    /// <summary>
    /// The cast runs lazily for each element. An argument that is not a ParameterExpression2 throws
    /// InvalidCastException while the result is enumerated, not when this method is called.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public IEnumerable<ParameterExpression2> GetParameters()
    {
      return this.Expressions().Select<System.Linq.Expressions.Expression, ParameterExpression2>(input => (ParameterExpression2) input);
    }

    [System.Runtime.CompilerServices.SpecialName]
    private IParameterizedFunction AsParameterizedFunction()
    {
      return (IParameterizedFunction) this;
    }

    protected override Expression Accept(ExpressionVisitor visitor)
    {
      ArgumentValidator.ThrowIfNull((object) visitor, nameof (visitor));
      IEntityExpressionVisitor local = visitor as IEntityExpressionVisitor;
      // Sent to the visitor's FunctionExpression overload, the same one that other function nodes
      // reach.
      if (local != null)
        return local.Visit((FunctionExpression) this);
      return base.Accept(visitor);
    }

    /// <summary>
    /// Each argument is visited and stored back at the same index, so this node itself changes.
    /// Anything holding the same node sees the rewritten arguments.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      for (int index = 0; index < this.AsParameterizedFunction().Expressions().Count; ++index)
      {
        System.Linq.Expressions.Expression expression = this.AsParameterizedFunction().Expressions()[index];
        this.AsParameterizedFunction().Expressions()[index] = visitor.Visit(expression);
      }
      return (Expression) this;
    }
  }
}
