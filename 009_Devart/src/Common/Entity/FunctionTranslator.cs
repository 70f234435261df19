/*
 * Turns function and aggregate call nodes into SQL fragments built in SqlBuilder instances, and
 * folds some calls over constants into constant nodes. A derived class supplies the lookup tables:
 * per-name handler delegates, a map of names written into SQL, alias, unsupported and
 * non-translated name lists, and optionally aggregate handlers. Translate checks these tables in a
 * fixed order and only then falls back to writing name(arg, arg). Arguments are written by having
 * each child accept the shared ExpressionContext as its visitor, with separators from
 * EntityProviderConfig.Syntax(). TranslateLike and TranslateILike match the FunctionTranslator
 * delegate signature, and FoldConstants and FoldArithmetic are static, so they need no translator
 * instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal abstract class FunctionTranslatorBase
  {
    /// <summary>
    /// Signature of a per-name handler: it receives the shared context and the call and returns the
    /// finished fragment, which Translate returns without adding anything.
    /// </summary>
    protected delegate IStatementWriter FunctionTranslator(ExpressionContext context, FunctionExpression function);
    /// <summary>
    /// Signature of an aggregate handler, stored in the optional map from GetAggregateTranslators.
    /// </summary>
    protected delegate IStatementWriter AggregateTranslator(ExpressionContext context, AggregateCall aggregate);

    /// <summary>
    /// Set once by the constructor and passed to every handler, to identifier quoting and to
    /// argument writing.
    /// </summary>
    private ExpressionContext context;

    protected FunctionTranslatorBase(ExpressionContext context)
    {
      this.context = context;
    }
    /// <summary>
    /// Returns a map of function names to the names written into SQL
    /// </summary>
    protected abstract Dictionary<string, string> GetFunctionNames();
    /// <summary>
    /// Keyed by function label; Translate consults this map first for canonical functions.
    /// </summary>
    protected abstract Dictionary<string, FunctionTranslator> GetFunctionTranslators();
    /// <summary>
    /// Keyed by function label; consulted second, only when the first map has no entry.
    /// </summary>
    protected abstract Dictionary<string, FunctionTranslator> GetPropertyTranslators();

    /// <summary>
    /// Read through GetAlias: for canonical built-in functions, a non-empty entry replaces the
    /// label in AppendFunctionName.
    /// </summary>
    protected abstract Dictionary<string, string> GetAggregateNames();

    /// <summary>
    /// Returns the names of functions that are not supported
    /// </summary>
    protected abstract List<string> GetUnsupportedNames();

    /// <summary>
    /// A canonical built-in function whose label is in this list and has no alias makes
    /// AppendFunctionName throw UnsupportedFunction.
    /// </summary>
    protected abstract List<string> GetNonTranslatedNames();

    protected static SqlBuilder CreateSqlBuilder(ExpressionContext context) { return new SqlBuilder(context); }

    /// <summary>
    /// Validates the argument count before writing name(args); for example, passing 2 and 3 accepts
    /// a call with two or three children and throws for any other count.
    /// </summary>
    protected static IStatementWriter TranslateChecked(ExpressionContext context, FunctionExpression function, string name, params int[] argumentCounts)
    {
      CheckArgumentCount(function, argumentCounts);
      return TranslateAsFunction(context, function, name);
    }


    /// <summary>
    /// Throws if no allowed counts are given at all, and otherwise if the call's child count is not
    /// among them; the message carries the actual count and the label.
    /// </summary>
    protected static void CheckArgumentCount(FunctionExpression function, params int[] argumentCounts)
    {
      if (argumentCounts == null || argumentCounts.Length == 0)
      {
        throw new InvalidOperationException("Undefined empty arguments.");
      }
      if (!argumentCounts.Contains(function.Children().Count))
      {
        throw new InvalidOperationException(string.Format("Unexpected count of arguments ({0}) in function expression '{1}'.", function.Children().Count, function.Label()));
      }
    }

    /// <summary>
    /// Translates the function call under the given name
    /// </summary>
    protected static IStatementWriter TranslateAsFunction(ExpressionContext context, FunctionExpression function, string name)
    {
      return BuildCall(context, function, name);
    }

    /// <summary>
    /// Translates the function call under its upper-case name
    /// </summary>
    protected static IStatementWriter TranslateDefault(ExpressionContext context, FunctionExpression function)
    {
      // The label is upper-cased with the invariant culture, so a label Abs is written as ABS(...)
      // whatever the current culture.
      return BuildCall(context, function, function.Label().ToUpperInvariant());
    }

    /// <summary>
    /// The separator goes before every argument except the first, so a call with no children is
    /// written as name().
    /// </summary>
    private static IStatementWriter BuildCall(ExpressionContext context, FunctionExpression function, string name)
    {
      SqlBuilder builder = CreateSqlBuilder(context);
      builder.Append(name);
      builder.Append("(");

      if (function.Children().Count > 0)
      {
        for (int i = 0; i < function.Children().Count; i++)
        {
          if (i > 0)
          {
            builder.Append(EntityProviderConfig.Syntax().Separator());
          }
          AppendExpression(function.Children()[i], context, builder);
        }
      }

      builder.Append(")");
      return builder;
    }

    /// <summary>
    /// For EdmCanonicalFunction calls the order is: handler map, property handler map, mapped SQL
    /// name, unsupported check, then AppendFunctionName; a niladic function returns after its name.
    /// Any other call gets its name from AppendFunctionName and a parenthesized argument list.
    /// </summary>
    internal IStatementWriter Translate(FunctionExpression function)
    {
      // Tracks whether the name still has to be written, so the common tail at the end does not
      // write it a second time.
      bool appendName = true;
      SqlBuilder sb = CreateSqlBuilder(this.context);
      // Only EdmCanonicalFunction functions go through handlers, name maps and the niladic check; any
      // other function gets its name and argument list written directly.
      EdmCanonicalFunction column = function as EdmCanonicalFunction;

      if (column != null)
      {
        // A handler's fragment is returned as it is; no name or argument list is added to it.
        IStatementWriter fragment = TryBuiltInHandler(function);
        if (fragment != null)
        {
          return fragment;
        }
        fragment = TryCanonicalHandler(function);
        if (fragment != null)
        {
          return fragment;
        }
        // A mapped name is written verbatim without quoting, and the unsupported list is consulted
        // only when no mapping exists, so a mapping takes precedence over that list.
        if (this.HasFunctionName(function))
        {
          appendName = false;
          sb.Append(this.GetFunctionNames()[function.Label()]);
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

        // A niladic function is written without parentheses; a niladic call that carries any
        // argument throws.
        if (column.IsNiladic)
        {
          if (function.Children().Count == 0)
          {
            return sb;
          }
          throw new InvalidOperationException(string.Format("Niladic function '{0}' cannot have parameters.", column.Label()));
        }
      }

      // After the canonical branch appendName is always false, so only non-canonical calls get
      // their name written here.
      if (appendName)
      {
        this.AppendFunctionName(sb, function);
      }

      sb.Append("(");
      // Starts empty so nothing precedes the first argument; after each argument it becomes the
      // syntax separator.
      string currentSep = "";
      foreach (EntityExpression arg in function.Children())
      {
        sb.Append(currentSep);
        AppendExpression(arg, this.context, sb);
        currentSep = EntityProviderConfig.Syntax().Separator();
      }
      sb.Append(")");
      return sb;
    }

    /// <summary>
    /// Three cases: store function calls get an optionally schema-qualified quoted name, canonical
    /// built-ins are written unquoted (possibly aliased), and everything else gets a quoted label.
    /// </summary>
    internal void AppendFunctionName(SqlBuilder builder, FunctionExpression function)
    {
      StoreFunctionCall command = function as StoreFunctionCall;
      if (command != null)
      {
        // The schema prefix is left out when it is empty or when the workaround to ignore schema
        // names is on.
        if (!string.IsNullOrEmpty(command.Schema) && !EntityProviderConfig.GetWorkarounds().GetIgnoreSchemaName())
        {
          // With the dbo workaround on, schema dbo gives only the quoted function name; another
          // schema such as sales still gives quoted schema, a dot, then the quoted name.
          if (!EntityProviderConfig.GetWorkarounds().GetIgnoreDboSchemaName() || !(command.Schema == "dbo"))
          {
            builder.Append(this.context.QuoteIdentifier(command.Schema));
            builder.Append(".");
          }
        }
        builder.Append(this.context.QuoteIdentifier(command.Label()));
        return;
      }

      string str = string.Empty;

      EdmCanonicalFunction column = function as EdmCanonicalFunction;
      // Only functions with the IsBuiltIn flag skip identifier quoting; all others are
      // quoted.
      if (column != null && column.IsBuiltIn)
      {
        // A canonical built-in uses a non-empty alias from the aggregate-name map; with no alias,
        // a label on the non-translated list throws, and any other label is written as it is.
        if (column.IsCanonical)
        {
          string text = this.GetAlias(function.Label());
          if (!(string.IsNullOrEmpty(text)))
          {
            str = text;
          }
          else
          {
            if (this.IsReserved(function.Label()))
            {
              throw this.UnsupportedFunction(column);
            }
            str = function.Label();
          }
        }
        else
        {
          // Built-in but not canonical: the label is written raw, with no alias lookup and no
          // check.
          str = function.Label();
        }
      }
      else
      {
        str = this.context.QuoteIdentifier(function.Label());
      }
      builder.Append(str);
    }

    /// <summary>
    /// Only builds the exception; the callers throw it.
    /// </summary>
    protected NotSupportedException UnsupportedFunction(EdmCanonicalFunction function)
    {
      return new NotSupportedException(string.Format("The EDM function '{0}' is not supported.", function.Label()));
    }

    private bool HasFunctionName(FunctionExpression function)
    {
      return this.GetFunctionNames().ContainsKey(function.Label());
    }

    private string GetAlias(string name)
    {
      string text;
      // TryGetValue leaves text null when the name is missing, so callers get null, and the
      // IsNullOrEmpty test in AppendFunctionName treats a missing alias and an empty one alike.
      this.GetAggregateNames().TryGetValue(name, out text);
      return text;
    }

    private bool IsUnsupported(FunctionExpression function)
    {
      return this.GetUnsupportedNames().Contains(function.Label());
    }

    private bool IsReserved(string name)
    {
      return this.GetNonTranslatedNames().Contains(name);
    }

    private IStatementWriter TryBuiltInHandler(FunctionExpression function)
    {
      return TryHandler(function, this.GetFunctionTranslators());
    }

    private IStatementWriter TryCanonicalHandler(FunctionExpression function)
    {
      return TryHandler(function, this.GetPropertyTranslators());
    }

    /// <summary>
    /// Returns null when the map has no entry for the label, which tells Translate to try the next
    /// step.
    /// </summary>
    private IStatementWriter TryHandler(FunctionExpression function, Dictionary<string, FunctionTranslator> handlers)
    {
      FunctionTranslator _handler = null;
      string _name = function.Label();
      if (handlers.TryGetValue(_name, out _handler))
      {
        return _handler(this.context, function);
      }
      return null;
    }


    protected static void AppendExpression(EntityExpression expression, ExpressionContext context, SqlBuilder builder)
    {
      // The child produces its own fragment by accepting the context as a visitor, and that
      // fragment is appended to the builder.
      builder.Append(expression.Accept<IStatementWriter>(context));
    }

    /// <summary>
    /// Constants get a quote before or after them only when openQuoted or closeQuoted is set. For
    /// non-constants the flags work the other way round: when a flag is false, a quote and the
    /// concat operator are written on that side, closing and reopening the caller's literal. For
    /// example, with both flags false, a column c and a concat operator of ||, the output is
    /// '||c||'.
    /// </summary>
    protected static void AppendQuotedExpression(EntityExpression expression, SqlBuilder builder, ExpressionContext context, FunctionExpression function, bool openQuoted = false, bool closeQuoted = false)
    {
      if (expression.IsKind(DbExpressionKind.Constant))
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
          builder.Append(EntityProviderConfig.Syntax().ConcatOperator());
        }

        // Arithmetic is parenthesized so that it stays one operand of the surrounding
        // concatenation.
        bool _addParentheses = expression is ArithmeticExpression;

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
          builder.Append(EntityProviderConfig.Syntax().ConcatOperator());
          builder.Append("'");
        }
      }
    }

    /// <summary>
    /// A string constant is changed in place and returned, so name becomes $.name. Any other
    /// expression is wrapped in a new Concat call of a $. constant, sized by length, followed by
    /// the expression.
    /// </summary>
    protected static EntityExpression ToJsonPath(EntityExpression expression, int length)
    {
      ConstantExpression constant = expression as ConstantExpression;
      ConstantExpression prefix;
      if (constant != null && constant.Value != null && constant.Value is string)
      {
        string text = (string)constant.Value;
        constant.Value = "$." + text;
        return expression;
      }
      prefix = new ConstantExpression("$.", PrimitiveTypeKind.String, length);
      // Created with an empty argument list; the prefix and the expression are then added in that
      // order.
      EdmCanonicalFunction AssignmentResult = new CanonicalFunctionCall("Concat", new List<EntityExpression>(), PrimitiveTypeKind.String, 0);
      AssignmentResult.Children().Add(prefix);
      AssignmentResult.Children().Add(expression);
      return AssignmentResult;
    }

    protected static IStatementWriter TranslateLike(ExpressionContext context, FunctionExpression function)
    {
      return TranslateLikeOperator(context, function, " LIKE ");
    }

    protected static IStatementWriter TranslateILike(ExpressionContext context, FunctionExpression function)
    {
      return TranslateLikeOperator(context, function, " ILIKE ");
    }

    /// <summary>
    /// Writes arg0 op arg1 and assumes at least two children. A third child adds ESCAPE arg2 unless
    /// it is of Scan kind, in which case it is left out.
    /// </summary>
    protected static IStatementWriter TranslateLikeOperator(ExpressionContext context, FunctionExpression function, string op)
    {
      SqlBuilder cmdText = CreateSqlBuilder(context);
      AppendExpression(function.Children()[0], context, cmdText);
      cmdText.Append(op);
      AppendExpression(function.Children()[1], context, cmdText);
      if (function.Children().Count == 3)
      {
        EntityExpression expression = function.Children()[2];
        if (!expression.IsKind(DbExpressionKind.Scan))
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
    internal IStatementWriter TranslateAggregate(AggregateCall aggregate)
    {
      // A null map, the default from GetAggregateTranslators, skips the handler lookup entirely.
      if (this.GetAggregateTranslators() != null)
      {
        AggregateTranslator _handler = null;
        string _name = aggregate.FunctionName;
        if (this.GetAggregateTranslators().TryGetValue(_name, out _handler))
        {
          return _handler(this.context, aggregate);
        }
      }

      var builder = new SqlBuilder(this.context);
      // A store aggregate (a built-in of the server) is written by its name.
      if (aggregate.IsCanonical)
        AppendFunctionName(builder, new CanonicalFunctionCall(aggregate.FunctionName, aggregate.Arguments, PrimitiveTypeKind.Default, 0));
      else
        builder.Append(aggregate.FunctionName);

      return TranslateAggregate(this.context, aggregate, builder);
    }

    /// <summary>
    /// name is an object, so either a string or the SqlBuilder built by the instance overload can
    /// be passed. An aggregate with no arguments is written as name().
    /// </summary>
    protected static IStatementWriter TranslateAggregate(ExpressionContext context, AggregateCall aggregate, object name)
    {
      SqlBuilder cmdText = new SqlBuilder(context);
      cmdText.Append(name);
      cmdText.Append("(");
      // Distinct on the call adds DISTINCT here; for example COUNT(DISTINCT x).
      if (aggregate.Distinct)
      {
        cmdText.Append("DISTINCT ");
      }

      string currentSep = string.Empty;
      foreach (EntityExpression argument in aggregate.Arguments)
      {
        cmdText.Append(currentSep);
        cmdText.Append(argument.Accept<IStatementWriter>(context));
        currentSep = EntityProviderConfig.Syntax().Separator();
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
    protected virtual Dictionary<string, AggregateTranslator> GetAggregateTranslators()
    {
      // Returning null means there are no aggregate handlers; TranslateAggregate checks for null
      // before using the map.
      return null;
    }

    /// <summary>
    /// Folds only when every argument is a constant, there is at least one argument, and any
    /// EdmCanonicalFunction is in the Edm namespace. Otherwise the node is returned unchanged.
    /// </summary>
    internal static EntityExpression FoldConstants(FunctionExpression function)
    {
      // Any non-constant child stops folding. Any() is false on an empty list, so a call with no
      // children passes here and is stopped by the next check.
      if (function.Children().Any(argument => !argument.IsKind(DbExpressionKind.Constant)))
      {
        return function;
      }
      if (function.Children().Count == 0)
      {
        return function;
      }
      // Calls that are not EdmCanonicalFunction pass this check; canonical ones fold only in the
      // Edm namespace.
      EdmCanonicalFunction nullableDouble = function as EdmCanonicalFunction;
      if (nullableDouble != null
          && nullableDouble.NamespaceName != "Edm")
      {
        return function;
      }

      // The folding path is picked by the first argument's type usage; if that argument is not a
      // ColumnInfo, nothing is folded.
      ColumnInfo _constantType = function.Children()[0] as ColumnInfo;
      // Folding is chosen by the first argument's type kind; any other kind, or a first argument
      // that is not a ColumnInfo, leaves the call unchanged.
      if (_constantType != null)
      {
        switch (_constantType.PrimitiveTypeKind)
        {
          case PrimitiveTypeKind.String:
            return FoldStringFunction(function);
          case PrimitiveTypeKind.DateTime:
          case PrimitiveTypeKind.DateTimeOffset:
            return FoldDateFunction(function);
          case PrimitiveTypeKind.Byte:
          case PrimitiveTypeKind.Decimal:
          case PrimitiveTypeKind.Double:
          case PrimitiveTypeKind.Single:
          case PrimitiveTypeKind.SByte:
          case PrimitiveTypeKind.Int16:
          case PrimitiveTypeKind.Int32:
          case PrimitiveTypeKind.Int64:
            return FoldNumericFunction(function);
        }
      }
      return function;
    }

    /// <summary>
    /// A null string value, or a label not matched below, leaves _value null, and the call is
    /// returned unchanged.
    /// </summary>
    private static EntityExpression FoldStringFunction(FunctionExpression function)
    {
      string _string = ((ConstantExpression)function.Children()[0]).Value as string;
      if (_string == null)
      {
        return function;
      }

      object _value = null;
      string _name = function.Label();
      switch (_name)
      {
        case "Length":
          {
            _value = _string.Length;
            break;
          }
        case "Substring":
          {
            // Folds only with exactly three children: the string, the start and the length.
            if (function.Children().Count != 3)
            {
              break;
            }
            ConstantExpression _start = (ConstantExpression)function.Children()[1];
            ConstantExpression _length = (ConstantExpression)function.Children()[2];

            // The start is 1-based and the length is clamped to the end of the string. For
            // example, abcdef with start 3 and length 10: 3-1+10=12 is more than 6, so the length
            // becomes 6-2=4 and the result is cdef. A start of 7 gives an empty string.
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
            // An empty char array makes TrimStart and TrimEnd remove whitespace, the same as Trim
            // does on one side.
            _value = _string.TrimStart(new char[0]);
            break;
          }
        case "RTrim":
          {
            _value = _string.TrimEnd(new char[0]);
            break;
          }
      }

      if (_value != null)
      {
        // The folded constant keeps the function's result type kind and value length, not the
        // argument's.
        return new ConstantExpression(_value, function.PrimitiveTypeKind, function.ValueLength);
      }

      return function;
    }

    private static EntityExpression FoldDateFunction(FunctionExpression function)
    {
      ConstantExpression constant = (ConstantExpression)function.Children()[0];
      // Only a DateTime value folds; a DateTimeOffset constant, which is also routed here, is
      // returned unchanged.
      if (!(constant.Value is DateTime))
      {
        return function;
      }

      DateTime _date = (DateTime)constant.Value;
      object _value = null;
      string _name = function.Label();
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
        return new ConstantExpression(_value, function.PrimitiveTypeKind, function.ValueLength);
      }
      return function;
    }

    private static EntityExpression FoldNumericFunction(FunctionExpression function)
    {
      return function;
    }

    /// <summary>
    /// Folds only Plus and Minus over exactly two constants that share one kind out of Int32,
    /// Int64, Int16 and Byte. For example, Int32 7 Minus Int32 5 becomes the constant 2; anything
    /// else is returned unchanged.
    /// </summary>
    internal static EntityExpression FoldArithmetic(ArithmeticExpression function)
    {
      if (function.Arguments.Count != 2)
        return function;

      if (function.Arguments.Any(argument => !argument.IsKind(DbExpressionKind.Constant)))
        return function;

      IEnumerable<ConstantExpression> _constants = function.Arguments.OfType<ConstantExpression>();
      IEnumerable<PrimitiveTypeKind> _types = _constants.Select(constant => constant.PrimitiveTypeKind).Distinct();
      // Mixed kinds do not fold; for example, Int32 plus Int64 gives two distinct kinds and the
      // call is returned unchanged.
      if (_types.Count() != 1)
        return function;

      PrimitiveTypeKind _primitiveTypeKind = _types.First();
      if(_primitiveTypeKind != PrimitiveTypeKind.Int32 && _primitiveTypeKind != PrimitiveTypeKind.Int64 && _primitiveTypeKind != PrimitiveTypeKind.Int16 && _primitiveTypeKind != PrimitiveTypeKind.Byte)
        return function;

      // The casts below unbox exactly, so each Value must hold the CLR type matching its kind; a
      // long boxed under an Int32 kind would throw InvalidCastException.
      object[] _arguments = _constants.Select(constant => constant.Value).ToArray();
      object _argument_0 = _arguments[0];
      object _argument_1 = _arguments[1];
      object _result = null;


      // Any other expression kind leaves _result null, and the call is returned unchanged.
      switch (function.ExpressionKind)
      {
        case DbExpressionKind.Plus:
          switch (_primitiveTypeKind)
          {
            case PrimitiveTypeKind.Int32:
              _result = (int)_argument_0 + (int)_argument_1;
              break;
            case PrimitiveTypeKind.Int64:
              _result = (long)_argument_0 + (long)_argument_1;
              break;
            case PrimitiveTypeKind.Int16:
              // C# promotes Int16 and byte operands to int, so this result and the byte results
              // are boxed as int.
              _result = (Int16)_argument_0 + (Int16)_argument_1;
              break;
            case PrimitiveTypeKind.Byte:
              _result = (byte)_argument_0 + (byte)_argument_1;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
        case DbExpressionKind.Minus:
          switch (_primitiveTypeKind)
          {
            case PrimitiveTypeKind.Int32:
              _result = (int)_argument_0 - (int)_argument_1;
              break;
            case PrimitiveTypeKind.Int64:
              _result = (long)_argument_0 - (long)_argument_1;
              break;
            case PrimitiveTypeKind.Int16:
              _result = (Int16)_argument_0 - (Int16)_argument_1;
              break;
            case PrimitiveTypeKind.Byte:
              _result = (byte)_argument_0 - (byte)_argument_1;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
      }

      if (_result != null)
      {
        // The constant takes the function's own type kind and length, as in the string and date
        // folds.
        return new ConstantExpression(_result, function.PrimitiveTypeKind, function.ValueLength);
      }
      return function;
    }

    protected static ColumnInfo GetTypeUsage(EntityExpression argument, string functionName)
    {
      ColumnInfo result = argument as ColumnInfo;
      if (result == null || !false)
      {
        throw new InvalidOperationException(string.Format("Unexpected argument type usage in Edm function '{0}'.", functionName));
      }
      return result;
    }
  }
}
