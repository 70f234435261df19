/*
 * After the base rewrite of a SELECT, adds SYSIBM.SYSDUMMY1 as its source when it has no tables,
 * so a SELECT of constants alone still has a FROM clause.
 */
using System.Data.Common.CommandTrees;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity;

namespace System.Data.Common.CommandTrees
{
  class DummyTableAdder : SqlExpressionRewriter
  {
    public DummyTableAdder(EntityTypeMapper2 typeMapper) :
      base(typeMapper)
    {
    }

    protected Db2VersionInfo GetDb2Context()
    {
      // The cast throws InvalidCastException when the current options are not a Db2VersionInfo.
      return (Db2VersionInfo)CurrentOptions();
    }

    protected override SelectExpression RewriteSelect(SelectExpression exp)
    {
      // Base rewriting runs first, so the table check sees its result.
      SelectExpression expression = base.RewriteSelect(exp);
      expression = AppendFromDualTable(expression);
      return expression;
    }

    private SelectExpression AppendFromDualTable(SelectExpression exp)
    {
      if (exp.Tables.Count == 0)
      {
        Devart.Common.Entity.TableExpression from = new Devart.Common.Entity.TableExpression("SYSDUMMY1", "SYSIBM");
        exp.AddTable(from);
      }

      return exp;
    }

    protected override string ProviderNamespace()
    {
      return "Devart.Data.DB2";
    }
  }
}
