using System;
using System.Linq;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Turns function and aggregate calls into SQL text. Subclasses supply the name maps, handlers
  /// and unsupported or reserved name lists.
  /// </summary>
  internal abstract class FunctionTranslator
  {
    protected delegate SqlFragment ScalarFunctionHandler(SqlContext context, FunctionExpression function);
    protected delegate SqlFragment AggregateFunctionHandler(SqlContext context, SortClause aggregate);

    private SqlContext context;

    protected FunctionTranslator(SqlContext context)
    {
      this.context = context;
    }
    /// <summary>
    /// Returns a map of function names to the names written into SQL
    /// </summary>
    protected abstract Dictionary<string, string> FunctionNames { get; }
    /// <summary>
    /// Handlers keyed by function title. Built-in handlers are tried before canonical ones, so a
    /// built-in entry wins when both have the same name.
    /// </summary>
    protected abstract Dictionary<string, ScalarFunctionHandler> BuiltInHandlers { get; }
    protected abstract Dictionary<string, ScalarFunctionHandler> CanonicalHandlers { get; }

    /// <summary>
    /// Used only for functions marked as required: a non-empty alias replaces the title.
    /// </summary>
    protected abstract Dictionary<string, string> FunctionAliases { get; }

    /// <summary>
    /// Returns the names of functions that are not supported
    /// </summary>
    protected abstract List<string> UnsupportedFunctions { get; }

    /// <summary>
    /// A reserved title with no alias is rejected with NotSupportedException rather than written
    /// out as is.
    /// </summary>
    protected abstract List<string> ReservedNames { get; }

    protected static SqlBuilder CreateBuilder(SqlContext context) { return new SqlBuilder(context); }

    /// <summary>
    /// The count check runs first, so a wrong count throws before any SQL is built.
    /// </summary>
    protected static SqlFragment TranslateChecked(SqlContext context, FunctionExpression function, string name, params int[] argumentCounts)
    {
      CheckArgumentCount(function, argumentCounts);
      return TranslateAs(context, function, name);
    }


    protected static void CheckArgumentCount(FunctionExpression function, params int[] argumentCounts)
    {
      // Passing no allowed counts is treated as a programming error rather than "any count".
      if (argumentCounts == null || argumentCounts.Length == 0)
      {
        throw new InvalidOperationException("Undefined empty arguments.");
      }
      // The allowed counts form a set; for example (2, 3) accepts two or three arguments and
      // rejects one.
      if (!argumentCounts.Contains(function.Items.Count))
      {
        throw new InvalidOperationException(string.Format("Unexpected count of arguments ({0}) in function expression '{1}'.", function.Items.Count, function.Title));
      }
    }

    /// <summary>
    /// Translates the function call under the given name
    /// </summary>
    protected static SqlFragment TranslateAs(SqlContext context, FunctionExpression function, string name)
    {
      return BuildCall(context, function, name);
    }

    /// <summary>
    /// Translates the function call under its upper-case name
    /// </summary>
    protected static SqlFragment TranslateAs(SqlContext context, FunctionExpression function)
    {
      // With no name given, the title is upper-cased invariantly, so "substring" is written as
      // SUBSTRING(...).
      return BuildCall(context, function, function.Title.ToUpperInvariant());
    }

    /// <summary>
    /// Writes name(arg1&lt;sep&gt;arg2...); with no arguments the result is name().
    /// </summary>
    private static SqlFragment BuildCall(SqlContext context, FunctionExpression function, string name)
    {
      SqlBuilder builder = CreateBuilder(context);
      builder.Append(name);
      builder.Append("(");

      if (function.Items.Count > 0)
      {
        for (int i = 0; i < function.Items.Count; i++)
        {
          if (i > 0)
          {
            builder.Append(ProviderServices.Configuration.ListSeparator);
          }
          AppendExpression(function.Items[i], context, builder);
        }
      }

      builder.Append(")");
      return builder;
    }

    internal SqlFragment TranslateFunction(FunctionExpression function)
    {
      bool appendName = true;
      SqlBuilder sb = CreateBuilder(this.context);
      // Only ColumnReference functions go through handlers, name maps and the niladic check; any
      // other function gets its name and argument list written directly.
      ColumnReference column = function as ColumnReference;

      if (column != null)
      {
        // A handler's fragment is returned as is, so the handler must write the whole call,
        // arguments included.
        SqlFragment fragment = TryBuiltInHandler(function);
        if (fragment != null)
        {
          return fragment;
        }
        fragment = TryCanonicalHandler(function);
        if (fragment != null)
        {
          return fragment;
        }
        // A mapped name is written without quoting and without the schema prefix that
        // AppendFunctionName would add.
        if (this.HasFunctionName(function))
        {
          appendName = false;
          sb.Append(this.FunctionNames[function.Title]);
        }
        else if (this.IsUnsupported(function))
        {
          throw this.UnsupportedFunction(column);
        }

        if (appendName)
        {
          appendName = false;
          this.AppendFunctionName(sb, function);
        }

        // A niladic function is written as a bare name with no parentheses, and any arguments are
        // an error.
        if (column.AsTypeUsage())
        {
          if (function.Items.Count == 0)
          {
            return sb;
          }
          throw new InvalidOperationException(string.Format("Niladic function '{0}' cannot have parameters.", column.Summary));
        }
      }

      if (appendName)
      {
        this.AppendFunctionName(sb, function);
      }

      sb.Append("(");
      string currentSep = "";
      foreach (DbExpression arg in function.Items)
      {
        sb.Append(currentSep);
        AppendExpression(arg, this.context, sb);
        currentSep = ProviderServices.Configuration.ListSeparator;
      }
      sb.Append(")");
      return sb;
    }

    internal void AppendFunctionName(SqlBuilder builder, FunctionExpression function)
    {
      FunctionCommand command = function as FunctionCommand;
      if (command != null)
      {
        // The schema prefix is left out when the provider omits schemas, or when it omits the
        // default schema and this is that schema.
        if (!string.IsNullOrEmpty(command.Schema) && !ProviderServices.Features.OmitSchema)
        {
          if (!ProviderServices.Features.OmitDefaultSchema || !(command.Schema == FeatureFlags.DefaultSchema))
          {
            builder.Append(this.context.Quoter.QuoteIdentifier(command.Schema));
            builder.Append(".");
          }
        }
        // Names of functions with a schema are always quoted; other functions follow the alias and
        // reserved-name rules below.
        builder.Append(this.context.Quoter.QuoteName(((FunctionExpression)command).Title));
        return;
      }

      string str = string.Empty;

      ColumnReference column = function as ColumnReference;
      // Only functions with the PrimitiveTypeKind flag skip identifier quoting; all others are
      // quoted.
      if (column != null && column.PrimitiveTypeKind)
      {
        if (column.IsRequired)
        {
          string text = this.GetAlias(function.Title);
          if (!(string.IsNullOrEmpty(text)))
          {
            str = text;
          }
          else
          {
            if (this.IsReserved(function.Title))
            {
              throw this.UnsupportedFunction(column);
            }
            str = function.Title;
          }
        }
        else
        {
          str = function.Title;
        }
      }
      else
      {
        str = this.context.Quoter.QuoteIdentifier(function.Title);
      }
      builder.Append(str);
    }

    protected NotSupportedException UnsupportedFunction(ColumnReference function)
    {
      return new NotSupportedException(string.Format("The EDM function '{0}' is not supported.", function.Summary));
    }

    private bool HasFunctionName(FunctionExpression function)
    {
      return this.FunctionNames.ContainsKey(function.Title);
    }

    private string GetAlias(string name)
    {
      string text;
      // Gives null when there is no alias; the caller treats null and empty the same.
      this.FunctionAliases.TryGetValue(name, out text);
      return text;
    }

    private bool IsUnsupported(FunctionExpression function)
    {
      return this.UnsupportedFunctions.Contains(function.Title);
    }

    private bool IsReserved(string name)
    {
      return this.ReservedNames.Contains(name);
    }

    private SqlFragment TryBuiltInHandler(FunctionExpression function)
    {
      return TryHandler(function, this.BuiltInHandlers);
    }

    private SqlFragment TryCanonicalHandler(FunctionExpression function)
    {
      return TryHandler(function, this.CanonicalHandlers);
    }

    /// <summary>
    /// Returns null when no handler is registered, which tells the caller to fall back to name
    /// mapping.
    /// </summary>
    private SqlFragment TryHandler(FunctionExpression function, Dictionary<string, ScalarFunctionHandler> handlers)
    {
      ScalarFunctionHandler _handler = null;
      string _name = function.Title;
      if (handlers.TryGetValue(_name, out _handler))
      {
        return _handler(this.context, function);
      }
      return null;
    }


    protected static void AppendExpression(DbExpression expression, SqlContext context, SqlBuilder builder)
    {
      builder.Append(expression.Accept(context));
    }

    /// <summary>
    /// Splices a value into a quoted SQL string literal. A constant is written inside the quotes;
    /// anything else is joined with the concat operator. For example, a column c with both flags
    /// false gives: ' || c || ' (with || as the operator).
    /// </summary>
    protected static void AppendQuotedExpression(DbExpression expression, SqlBuilder builder, SqlContext context, FunctionExpression function, bool openQuoted = false, bool closeQuoted = false)
    {
      if (expression.IsKind(ExpressionKind2.Constant))
      {
        if (openQuoted)
        {
          builder.Append("'");
        }

        AppendExpression(expression, context, builder);

        if (closeQuoted)
        {
          builder.Append("'");
        }
      }
      else
      {
        if (!openQuoted)
        {
          builder.Append("'");
          builder.Append(ProviderServices.Configuration.ConcatOperator);
        }

        // Function results are wrapped in parentheses so that operator precedence cannot split
        // them from the concat operator.
        bool _addParentheses = expression is FunctionExpression2;

        if (_addParentheses)
        {
          builder.Append("(");
        }
        AppendExpression(expression, context, builder);
        if (_addParentheses)
        {
          builder.Append(")");
        }

        if (!closeQuoted)
        {
          builder.Append(ProviderServices.Configuration.ConcatOperator);
          builder.Append("'");
        }
      }
    }

    protected static DbExpression ToJsonPath(DbExpression expression, int length)
    {
      ConstantExpression constant = expression as ConstantExpression;
      ConstantExpression prefix;
      // A string constant is changed in place, so the caller's node now carries the "$." prefix
      // too. For example, "name" becomes "$.name".
      if (constant != null && constant.Value != null && constant.Value is string)
      {
        string text = (string)constant.Value;
        constant.Value = "$." + text;
        return expression;
      }
      // Anything else becomes Edm.Concat("$.", expression); the length is used only for the prefix
      // constant.
      prefix = ExpressionFactory.CreateConstant("$.", ObjectNameKind.String, length, typeof(string));
      ColumnReference AssignmentResult = ColumnReference.Create("Edm", "Concat", ObjectNameKind.String);
      AssignmentResult.Items.Add(prefix);
      AssignmentResult.Items.Add(expression);
      return AssignmentResult;
    }

    protected static SqlFragment TranslateLike(SqlContext context, FunctionExpression function)
    {
      return TranslateLikeOperator(context, function, " LIKE ");
    }

    protected static SqlFragment TranslateILike(SqlContext context, FunctionExpression function)
    {
      return TranslateLikeOperator(context, function, " ILIKE ");
    }

    /// <summary>
    /// Needs at least two arguments. A third argument adds ESCAPE only when it is not a Scan node,
    /// and any fourth argument is ignored.
    /// </summary>
    protected static SqlFragment TranslateLikeOperator(SqlContext context, FunctionExpression function, string op)
    {
      SqlBuilder cmdText = CreateBuilder(context);
      AppendExpression(function.Items[0], context, cmdText);
      cmdText.Append(op);
      AppendExpression(function.Items[1], context, cmdText);
      if (function.Items.Count == 3)
      {
        DbExpression expression = function.Items[2];
        if (!expression.IsKind(ExpressionKind2.Scan))
        {
          cmdText.Append(" ESCAPE ");
          AppendExpression(expression, context, cmdText);
        }
      }
      return cmdText;
    }

    /// <summary>
    /// Translates an aggregate function call.
    /// </summary>
    /// <returns>
    /// The translated fragment.
    /// </returns>
    internal SqlFragment TranslateAggregate(SortClause aggregate)
    {
      // A custom aggregate handler replaces the default NAME(DISTINCT? args) form entirely.
      if (this.CustomHandlers != null)
      {
        AggregateFunctionHandler _handler = null;
        string _name = aggregate.Key.Title;
        if (this.CustomHandlers.TryGetValue(_name, out _handler))
        {
          return _handler(this.context, aggregate);
        }
      }

      var builder = new SqlBuilder(this.context);
      AppendFunctionName(builder, aggregate.Key);

      return BuildAggregate(this.context, aggregate, builder);
    }

    protected static SqlFragment BuildAggregate(SqlContext context, SortClause aggregate, object name)
    {
      SqlBuilder cmdText = new SqlBuilder(context);
      cmdText.Append(name);
      cmdText.Append("(");
      // Descending on the clause is what adds DISTINCT here; for example COUNT(DISTINCT x).
      if (aggregate.Descending)
      {
        cmdText.Append("DISTINCT ");
      }

      string currentSep = string.Empty;
      foreach (DbExpression argument in aggregate.Arguments)
      {
        cmdText.Append(currentSep);
        cmdText.Append(argument.Accept(context));
        currentSep = ProviderServices.Configuration.ListSeparator;
      }

      cmdText.Append(")");
      return cmdText;
    }

    /// <summary>
    /// Mapping functions handlers for aggregate functions.
    /// </summary>
    /// <returns>
    /// The mapping functions.
    /// </returns>
    protected virtual Dictionary<string, AggregateFunctionHandler> CustomHandlers
    {
      get { return null; }
    }

    /// <summary>
    /// Folds only when every argument is a constant, there is at least one argument, and any
    /// ColumnReference is in the Edm namespace. Otherwise the node is returned unchanged.
    /// </summary>
    internal static DbExpression FoldConstants(FunctionExpression function)
    {
      if (function.Items.Any(argument => !argument.IsKind(ExpressionKind2.Constant)))
      {
        return function;
      }
      if (function.Items.Count == 0)
      {
        return function;
      }
      ColumnReference nullableDouble = function as ColumnReference;
      if (nullableDouble != null
          && nullableDouble.Description != "Edm")
      {
        return function;
      }

      // The folding path is picked by the first argument's type usage; if that argument is not a
      // FunctionParameter2, nothing is folded.
      FunctionParameter2 _constantType = function.Items[0] as FunctionParameter2;
      if (_constantType != null)
      {
        switch (_constantType.PrimitiveTypeKind)
        {
          case ObjectNameKind.String:
            return FoldStringFunction(function);
          case ObjectNameKind.DateTime:
          case ObjectNameKind.DateTimeOffset:
            return FoldDateFunction(function);
          case ObjectNameKind.Byte:
          case ObjectNameKind.Decimal:
          case ObjectNameKind.Double:
          case ObjectNameKind.Single:
          case ObjectNameKind.SByte:
          case ObjectNameKind.Int16:
          case ObjectNameKind.Int32:
          case ObjectNameKind.Int64:
            return FoldNumericFunction(function);
        }
      }
      return function;
    }

    private static DbExpression FoldStringFunction(FunctionExpression function)
    {
      // A null string constant is not folded, so NULL handling is left to SQL.
      string _string = ((ConstantExpression)function.Items[0]).Value as string;
      if (_string == null)
      {
        return function;
      }

      object _value = null;
      string _name = function.Title;
      switch (_name)
      {
        case "Length":
          {
            _value = _string.Length;
            break;
          }
        case "Substring":
          {
            if (function.Items.Count != 3)
            {
              break;
            }
            ConstantExpression _start = (ConstantExpression)function.Items[1];
            ConstantExpression _length = (ConstantExpression)function.Items[2];

            // The start is 1-based as in SQL. The length is cut at the end of the string; for
            // example "hello" with start 4 and length 10 gives "lo".
            int _1based = Convert.ToInt32(_start.Value);
            int _len = Convert.ToInt32(_length.Value);

            if (_1based <= _string.Length)
            {
              if (_1based - 1 + _len > _string.Length)
              {
                _len = _string.Length - (_1based - 1);
              }
              _value = _string.Substring(_1based - 1, _len);
              break;
            }
            // A start past the end gives an empty string rather than throwing.
            _value = string.Empty;
            break;
          }
        case "Trim":
          {
            _value = _string.Trim();
            break;
          }
        case "LTrim":
          {
            // An empty char array trims white space, the same as Trim does on that side.
            _value = _string.TrimStart(new char[0]);
            break;
          }
        case "RTrim":
          {
            _value = _string.TrimEnd(new char[0]);
            break;
          }
      }

      // Titles that are not recognised leave _value null, and the call is kept.
      if (_value != null)
      {
        return new ConstantExpression(_value, function.PrimitiveTypeKind, function.Length);
      }

      return function;
    }

    private static DbExpression FoldDateFunction(FunctionExpression function)
    {
      ConstantExpression constant = (ConstantExpression)function.Items[0];
      // Only DateTime values are folded; a DateTimeOffset value falls through unchanged even
      // though its kind leads here.
      if (!(constant.Value is DateTime))
      {
        return function;
      }

      DateTime _date = (DateTime)constant.Value;
      object _value = null;
      string _name = function.Title;
      switch (_name)
      {
        case "Year":
          {
            _value = _date.Year;
            break;
          }
        case "Month":
          {
            _value = _date.Month;
            break;
          }
        case "Day":
          {
            _value = _date.Day;
            break;
          }
        case "Hour":
          {
            _value = _date.Hour;
            break;
          }
        case "Minute":
          {
            _value = _date.Minute;
            break;
          }
        case "Second":
          {
            _value = _date.Second;
            break;
          }
        case "Millisecond":
          {
            _value = _date.Millisecond;
            break;
          }
      }

      if (_value != null)
      {
        return new ConstantExpression(_value, function.PrimitiveTypeKind, function.Length);
      }
      return function;
    }

    private static DbExpression FoldNumericFunction(FunctionExpression function)
    {
      return function;
    }

    internal static DbExpression FoldArithmetic(FunctionExpression2 function)
    {
      // Only binary calls whose two constants share one integral type are folded.
      if (function.Arguments.Count != 2)
        return function;

      if (function.Arguments.Any(argument => !argument.IsKind(ExpressionKind2.Constant)))
        return function;

      IEnumerable<ConstantExpression> _constants = function.Arguments.OfType<ConstantExpression>();
      IEnumerable<ObjectNameKind> _types = _constants.Select(constant => constant.PrimitiveTypeKind).Distinct();
      if (_types.Count() != 1)
        return function;

      ObjectNameKind _primitiveTypeKind = _types.First();
      // Floating-point and decimal arithmetic is never folded here.
      if(_primitiveTypeKind != ObjectNameKind.Int32 && _primitiveTypeKind != ObjectNameKind.Int64 && _primitiveTypeKind != ObjectNameKind.Int16 && _primitiveTypeKind != ObjectNameKind.Byte)
        return function;

      object[] _arguments = _constants.Select(constant => constant.Value).ToArray();
      object _argument_0 = _arguments[0];
      object _argument_1 = _arguments[1];
      object _result = null;


      switch (function.ExpressionKind)
      {
        case ExpressionKind2.Plus:
          switch (_primitiveTypeKind)
          {
            case ObjectNameKind.Int32:
              _result = (int)_argument_0 + (int)_argument_1;
              break;
            case ObjectNameKind.Int64:
              _result = (long)_argument_0 + (long)_argument_1;
              break;
            case ObjectNameKind.Int16:
              // Int16 and byte operands are promoted to int, so the result is boxed as int. For
              // example, byte 200 + byte 100 gives 300 and does not wrap.
              _result = (Int16)_argument_0 + (Int16)_argument_1;
              break;
            case ObjectNameKind.Byte:
              _result = (byte)_argument_0 + (byte)_argument_1;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
        case ExpressionKind2.Minus:
          switch (_primitiveTypeKind)
          {
            case ObjectNameKind.Int32:
              _result = (int)_argument_0 - (int)_argument_1;
              break;
            case ObjectNameKind.Int64:
              _result = (long)_argument_0 - (long)_argument_1;
              break;
            case ObjectNameKind.Int16:
              _result = (Int16)_argument_0 - (Int16)_argument_1;
              break;
            case ObjectNameKind.Byte:
              _result = (byte)_argument_0 - (byte)_argument_1;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
      }

      if (_result != null)
      {
        // Other expression kinds leave _result null, so the call is kept.
        return new ConstantExpression(_result, function.PrimitiveTypeKind, function.Length);
      }
      return function;
    }

    protected static FunctionParameter2 GetTypeUsage(DbExpression argument, string functionName)
    {
      FunctionParameter2 result = argument.AsTypeUsage();
      // The argument must carry a type usage whose kind passes IsNullable; otherwise the named
      // function is rejected.
      if (result == null || !ValueKindExtensions.IsNullable(result.PrimitiveTypeKind))
      {
        throw new InvalidOperationException(string.Format("Unexpected argument type usage in Edm function '{0}'.", functionName));
      }
      return result;
    }
  }
}
