/*
 * An EF Core table expression that names a database table and an optional alias, each kept in this
 * class's own field. It has no child expressions, and Accept routes it to an
 * IEntityExpressionVisitor when the visitor implements that interface.
 */
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Remotion.Linq.Clauses;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal class TableExpression : TableExpressionBase
  {
    private string alias;
    private string tableName;

    public TableExpression(string tableName)
      : this(tableName, (string) null)
    {
    }

    /// <summary>
    /// The base gets no query source and no alias. tableName goes through
    /// ArgumentValidator.ThrowIfNullOrWhiteSpace before it is stored, while alias may be null, as
    /// the one-argument constructor passes.
    /// </summary>
    public TableExpression(string tableName, string alias)
      : base((IQuerySource) null, (string) null)
    {
      ArgumentValidator.ThrowIfNullOrWhiteSpace(tableName, nameof (tableName));
      this.SetTableName(tableName);
      this.SetAlias(alias);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetAlias()
    {
      return this.alias;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetAlias(string value)
    {
      this.alias = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetTableName()
    {
      return this.tableName;
    }

    /// <summary>
    /// Unlike the constructor argument, this value is not checked, so a later call can store any
    /// value.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void SetTableName(string value)
    {
      this.tableName = value;
    }

    protected override Expression Accept(ExpressionVisitor visitor)
    {
      ArgumentValidator.ThrowIfNull((object) visitor, nameof (visitor));
      IEntityExpressionVisitor local = visitor as IEntityExpressionVisitor;
      if (local != null)
        return local.Visit(this);
      return base.Accept(visitor);
    }

    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      return (Expression) this;
    }
  }
}
