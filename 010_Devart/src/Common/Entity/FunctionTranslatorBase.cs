/*
 * Writes the SQL of canonical function calls and aggregates (the base of the dialect's canonical
 * function translator; 009 calls it FunctionTranslator). The dialect gives the name tables (EDM
 * name to store name, special translators, unsupported names); a name found in none of them is
 * written as the upper-case function of the same name.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal delegate IStatementWriter FunctionTranslator(ExpressionContext context, FunctionExpression function);

  internal delegate IStatementWriter AggregateTranslator(ExpressionContext context, AggregateCall aggregate);

  internal abstract class FunctionTranslatorBase
  {
    private readonly ExpressionContext context;

    protected FunctionTranslatorBase(ExpressionContext context)
    {
      this.context = context;
    }

    protected abstract Dictionary<string, string> GetFunctionNames();
    protected abstract Dictionary<string, FunctionTranslator> GetFunctionTranslators();
    protected abstract Dictionary<string, FunctionTranslator> GetPropertyTranslators();
    protected abstract Dictionary<string, string> GetAggregateNames();
    protected abstract Dictionary<string, AggregateTranslator> GetAggregateTranslators();
    protected abstract List<string> GetUnsupportedNames();
    protected abstract List<string> GetNonTranslatedNames();

    /// <summary>
    /// Writes a canonical function call.
    /// </summary>
    internal IStatementWriter Translate(FunctionExpression function)
    {
      string name = function is EdmCanonicalFunction ? ((EdmCanonicalFunction)function).FunctionName() : function.Label();
      if (GetUnsupportedNames().Contains(name))
        throw new NotSupportedException(string.Format("The EDM canonical function '{0}' is not supported by the connected server.", name));
      FunctionTranslator translator;
      if (function.Children().Count == 0 && GetPropertyTranslators().TryGetValue(name, out translator))
        return translator(context, function);
      if (GetFunctionTranslators().TryGetValue(name, out translator))
        return translator(context, function);
      if (GetNonTranslatedNames().Contains(name))
        return TranslateAsFunction(context, function, name);
      string storeName;
      if (GetFunctionNames().TryGetValue(name, out storeName))
        return TranslateAsFunction(context, function, storeName);
      return TranslateDefault(context, function);
    }

    /// <summary>
    /// Writes an aggregate of a GROUP BY.
    /// </summary>
    internal IStatementWriter TranslateAggregate(AggregateCall aggregate)
    {
      AggregateTranslator translator;
      if (GetAggregateTranslators().TryGetValue(aggregate.FunctionName, out translator))
        return translator(context, aggregate);
      string storeName;
      if (!GetAggregateNames().TryGetValue(aggregate.FunctionName, out storeName))
        storeName = aggregate.FunctionName.ToUpperInvariant();
      return TranslateAggregate(context, aggregate, storeName);
    }

    protected static SqlBuilder CreateSqlBuilder(ExpressionContext context)
    {
      return new SqlBuilder(context);
    }

    protected static void AppendExpression(EntityExpression expression, ExpressionContext context, SqlBuilder builder)
    {
      builder.Append(expression.Accept<IStatementWriter>(context));
    }

    /// <summary>
    /// NAME(arg1, arg2, ...).
    /// </summary>
    protected static IStatementWriter TranslateAsFunction(ExpressionContext context, FunctionExpression function, string name)
    {
      SqlBuilder result = CreateSqlBuilder(context);
      result.Append(name);
      result.Append("(");
      string separator = "";
      foreach (EntityExpression argument in function.Children())
      {
        result.Append(separator);
        AppendExpression(argument, context, result);
        separator = EntityProviderConfig.Syntax().Separator();
      }
      result.Append(")");
      return result;
    }

    /// <summary>
    /// The function of the same name in upper case.
    /// </summary>
    protected static IStatementWriter TranslateDefault(ExpressionContext context, FunctionExpression function)
    {
      string name = function is EdmCanonicalFunction ? ((EdmCanonicalFunction)function).FunctionName() : function.Label();
      return TranslateAsFunction(context, function, name.ToUpperInvariant());
    }

    /// <summary>
    /// NAME([DISTINCT] arg).
    /// </summary>
    protected static IStatementWriter TranslateAggregate(ExpressionContext context, AggregateCall aggregate, object name)
    {
      SqlBuilder result = CreateSqlBuilder(context);
      result.Append(name);
      result.Append("(");
      if (aggregate.Distinct)
        result.Append("DISTINCT ");
      string separator = "";
      foreach (EntityExpression argument in aggregate.Arguments)
      {
        result.Append(separator);
        AppendExpression(argument, context, result);
        separator = EntityProviderConfig.Syntax().Separator();
      }
      result.Append(")");
      return result;
    }
  }
}
