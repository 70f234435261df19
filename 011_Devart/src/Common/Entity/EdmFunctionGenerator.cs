/*
 * Translates function-call expressions into SQL text on the command builder of a
 * RelationalSqlGenerator. GenerateFunction first tries handler delegates from two
 * subclass-supplied tables, then a simple name-mapping table, then rejects names listed as
 * unsupported. Otherwise it writes the function name through AppendFunctionArgument, followed by a
 * parenthesized argument list. Subclasses provide the six lookup tables through abstract methods.
 * The static helpers (checked calls, LIKE generation, JSON path prefixing, argument quoting,
 * spatial type checks) are building blocks for those handler delegates. The generator passed to
 * the constructor is the only instance state, and every handler and argument visit runs against
 * it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Common.Entity {
  internal abstract class EdmFunctionGenerator {
    /// <summary>
    /// Set once by the constructor; CommandVisitHandler hands it to every handler, and argument
    /// visits render through it.
    /// </summary>
    private RelationalSqlGenerator SqlGenerator;

    protected static IRelationalCommandBuilder GetCommandBuilder(RelationalSqlGenerator tree) {
      return tree.GetCommandBuilder();
    }

    /// <summary>
    /// Validation runs before anything is appended, so a rejected count leaves the builder
    /// untouched. For example, accepted counts 1 and 2 with three arguments throw at once.
    /// </summary>
    protected static IRelationalCommandBuilder AppendCheckedFunction(RelationalSqlGenerator tree, FunctionExpression expression, string function, params int[] acceptedCounts) {
      EdmFunctionGenerator.ValidateArgumentCount(expression, acceptedCounts);
      return EdmFunctionGenerator.AppendFunction(tree, expression, function);
    }

    /// <summary>
    /// An empty or null list of accepted counts is rejected outright, because no argument count
    /// could ever match it. Otherwise the actual count must equal one of the listed values exactly.
    /// </summary>
    protected static void ValidateArgumentCount(FunctionExpression expression, params int[] acceptedCounts) {
      if (acceptedCounts == null || acceptedCounts.Length == 0)
        throw new System.InvalidOperationException(@"Undefined empty arguments.");
      if (!acceptedCounts.Contains(expression.Expressions().Count))
        throw new System.InvalidOperationException(string.Format("Unexpected count of arguments ({0}) in function expression '{1}'.", expression.Expressions().Count, expression.Alias()));
    }

    protected static IRelationalCommandBuilder AppendFunction(RelationalSqlGenerator tree, FunctionExpression expression, string function) {
      return EdmFunctionGenerator.VisitFunctionCore(tree, expression, function);
    }

    /// <summary>
    /// The SQL name is the expression's alias in upper case, so alias "abs" with one argument x
    /// produces ABS(x).
    /// </summary>
    protected static IRelationalCommandBuilder AppendUpperCaseFunction(RelationalSqlGenerator tree, FunctionExpression expression) {
      return EdmFunctionGenerator.VisitFunctionCore(tree, expression, expression.Alias().ToUpperInvariant());
    }

    /// <summary>
    /// Output has the form name(arg1&lt;sep&gt;arg2...). Zero arguments produce name().
    /// </summary>
    private static IRelationalCommandBuilder VisitFunctionCore(RelationalSqlGenerator tree, FunctionExpression expression, string function) {
      IRelationalCommandBuilder command = GetCommandBuilder(tree);
      command.Append(function);
      command.Append(@"(");
      if (expression.Expressions().Count > 0) {
        for (int i = 0; i < expression.Expressions().Count; i++) {
          if (i > 0)
            command.Append(ProviderRegistry.GetSqlOperatorFormat().ArgumentSeparator());
          // The argument is rendered by the generator's own Visit, not through the local command
          // variable.
          VisitExpression(expression.Expressions()[i], tree, command);
        }
      }
      command.Append(@")");
      return command;
    }

    /// <summary>
    /// Resolution order for routines is: binary handlers, EDM handlers, simple name map,
    /// unsupported-list rejection, then AppendFunctionArgument. Non-routine expressions go straight
    /// to AppendFunctionArgument.
    /// </summary>
    internal IRelationalCommandBuilder GenerateFunction(FunctionExpression expression) {
      // Tracks whether the function name still has to be written; it is cleared once a name is
      // emitted so that it is not written twice.
      bool needAppendAction = true;
      IRelationalCommandBuilder command = GetCommandBuilder(SqlGenerator);
      RoutineExpression xexpression = expression as RoutineExpression;
      if (xexpression != null) {
        IRelationalCommandBuilder result;
        // A non-null result means the handler wrote the whole call, so nothing more is appended
        // here. Binary handlers are consulted first, so a name present in both tables uses the
        // binary handler.
        result = TreeVisitorIsLowPriorityVisitWithProvider(expression);
        if (result != null)
          return result;
        result = TreeVisitorIsVisitWithProvider(expression);
        if (result != null)
          return result;

        // A simple-map entry replaces the alias with the mapped SQL name; the arguments are still
        // appended below.
        if (ItemWithName(expression)) {
          needAppendAction = false;
          command.Append(GetSimpleFunctionNames()[expression.Alias()]);
        }
        else if (ItemWithNameInDbSupportedFunctions(expression)) {
          throw CreateUnsupportedFunctionException(xexpression);
        }
        if (needAppendAction) {
          needAppendAction = false;
          AppendFunctionArgument(command, expression);
        }
        // For routines flagged by GetIsNullable, output stops at the bare name with no
        // parentheses; any argument throws instead.
        if (xexpression.GetIsNullable()) {
          if (expression.Expressions().Count == 0)
            return command;
          throw new InvalidOperationException(string.Format("Niladic function '{0}' cannot have parameters.", expression.Alias()));
        }
      }
      // This is true only for non-routine expressions, since the routine branch always clears the
      // flag.
      if (needAppendAction) {
        AppendFunctionArgument(command, expression);
      }
      command.Append(@"(");
      // The separator starts empty and switches to the provider separator after the first
      // argument, giving a<sep>b<sep>c.
      string argumentSeparator = string.Empty;
      foreach (System.Linq.Expressions.Expression arg in expression.Expressions()) {
        command.Append(argumentSeparator);
        VisitExpression(arg, SqlGenerator, command);
        argumentSeparator = ProviderRegistry.GetSqlOperatorFormat().ArgumentSeparator();
      }
      command.Append(@")");
      return command;
    }

    /// <summary>
    /// A parameterized expression is written as schema.alias. The schema is left out when it is
    /// empty, when IgnoreSchema is set, or when IgnoreSystemSchema is set and the schema equals
    /// Db2ServerInfo.SystemSchema.
    /// </summary>
    internal void AppendFunctionArgument(IRelationalCommandBuilder commandBuilder, FunctionExpression expression) {
      ParameterizedFunctionExpression paramExpression = expression as ParameterizedFunctionExpression;
      if (paramExpression != null) {
        if (!string.IsNullOrEmpty(paramExpression.GetTypeKind())) {
          if (!ProviderRegistry.GetProviderOptions().IgnoreSchema())
          {
            if (!ProviderRegistry.GetProviderOptions().IgnoreSystemSchema() || !(paramExpression.GetTypeKind() == Db2ServerInfo.SystemSchema))
            {
              commandBuilder.Append(SqlGenerator.GetMemberMapper.FormatName(paramExpression.GetTypeKind()));
              commandBuilder.Append(".");
            }
          }
        }
        // The alias is formatted with FormatAlias, while the schema part uses FormatName.
        commandBuilder.Append(SqlGenerator.GetMemberMapper.FormatAlias(paramExpression.Alias()));
      }
      else {
        string name = string.Empty;
        RoutineExpression xExpression = expression as RoutineExpression;
        // Unique routines keep their alias unformatted. Every other expression goes through
        // FormatName.
        if (xExpression != null && xExpression.IsUnique()) {
          if (xExpression.IsNullable()) {
            // An entry in the alias table takes precedence over the reserved-name check, so a
            // reserved name that has an alias entry is still emitted under the alias.
            string customFunctionName = this.tryCheckCustomFunction(expression.Alias());
            if (!string.IsNullOrEmpty(customFunctionName))
              name = customFunctionName;
            else if (this.FunctionInList(expression.Alias()))
              throw CreateUnsupportedFunctionException(xExpression);
            else
              name = expression.Alias();
          }
          else name = expression.Alias();
        }
        else
          name = SqlGenerator.GetMemberMapper.FormatName(expression.Alias());
        commandBuilder.Append(name);
      }
    }

    protected NotSupportedException CreateUnsupportedFunctionException(RoutineExpression expression) {
      return new NotSupportedException(string.Format("The EDM function '{0}' is not supported.", expression.Alias()));
    }

    private bool ItemWithName(FunctionExpression expression) {
      return this.GetSimpleFunctionNames().ContainsKey(expression.Alias());
    }

    /// <summary>
    /// Returns null when the key is absent, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    private string tryCheckCustomFunction(string key) {
      string result;
      this.GetFunctionAliases().TryGetValue(key, out result);
      return result;
    }

    private bool ItemWithNameInDbSupportedFunctions(FunctionExpression expression) {
      return this.GetUnsupportedFunctions().Contains(expression.Alias());
    }

    private bool FunctionInList(string key) {
      return this.GetReservedNames().Contains(key);
    }

    private IRelationalCommandBuilder TreeVisitorIsLowPriorityVisitWithProvider(FunctionExpression expression) {
      return this.CommandVisitHandler(this.GetBinaryFunctionHandlers(), expression);
    }

    private IRelationalCommandBuilder TreeVisitorIsVisitWithProvider(FunctionExpression expression) {
      return this.CommandVisitHandler(this.GetEdmFunctionHandlers(), expression);
    }

    /// <summary>
    /// A null return signals that no handler exists, and GenerateFunction then moves on to the next
    /// stage.
    /// </summary>
    private IRelationalCommandBuilder CommandVisitHandler(Dictionary<string, FunctionHandler> dictionary, FunctionExpression expression) {
      FunctionHandler handler = null;
      string name = expression.Alias();
      if (dictionary.TryGetValue(name, out handler))
        return handler(SqlGenerator, expression);
      return null;
    }

    protected delegate IRelationalCommandBuilder FunctionHandler(RelationalSqlGenerator tree, FunctionExpression expression);

    /// <summary>
    /// Subclass-supplied tables keyed by function alias; they drive every name lookup above.
    /// </summary>
    protected abstract Dictionary<string, string> GetSimpleFunctionNames();
    protected abstract Dictionary<string, FunctionHandler> GetBinaryFunctionHandlers();
    protected abstract Dictionary<string, FunctionHandler> GetEdmFunctionHandlers();
    protected abstract Dictionary<string, string> GetFunctionAliases();
    protected abstract List<string> GetUnsupportedFunctions();
    protected abstract List<string> GetReservedNames();

    protected EdmFunctionGenerator(RelationalSqlGenerator sqlGenerator) {
      SqlGenerator = sqlGenerator;
    }

    /// <summary>
    /// The commandBuilder parameter is not used here; the generator's Visit produces the output.
    /// </summary>
    protected static void VisitExpression(System.Linq.Expressions.Expression expression, RelationalSqlGenerator generator, IRelationalCommandBuilder commandBuilder) {
      generator.Visit(expression);
    }

    /// <summary>
    /// For ValueExpression arguments, iSVarString adds only an opening quote and isNCharString adds
    /// only a closing one. For other expressions, the flags suppress the quote-and-prefix pair on
    /// that side. For example, a column with both flags false becomes
    /// '&lt;prefix&gt;col&lt;prefix&gt;'.
    /// </summary>
    protected static void AppendArgument(System.Linq.Expressions.Expression expression, IRelationalCommandBuilder commandBuilder, RelationalSqlGenerator generator, FunctionExpression function, bool iSVarString = false, bool isNCharString = false) {
      if (expression is ValueExpression) {
        if (iSVarString)
          commandBuilder.Append(@"'");
        VisitExpression(expression, generator, commandBuilder);
        if (isNCharString)
          commandBuilder.Append(@"'");
      }
      else {
        if (!iSVarString) {
          commandBuilder.Append(@"'");
          commandBuilder.Append(ProviderRegistry.GetSqlOperatorFormat().StringPrefix());
        }
        VisitExpression(expression, generator, commandBuilder);
        if (!isNCharString) {
          commandBuilder.Append(ProviderRegistry.GetSqlOperatorFormat().StringPrefix());
          commandBuilder.Append(@"'");
        }
      }
    }

    /// <summary>
    /// A string constant is changed in place, so "name" becomes "$.name" on the same
    /// ValueExpression object that was passed in. Any other expression is wrapped as Edm
    /// Concat("$.", expression).
    /// </summary>
    protected static System.Linq.Expressions.Expression AddJsonPathPrefix(System.Linq.Expressions.Expression expression, int typeId) {
      ValueExpression valueExpression = expression as ValueExpression;
      if (valueExpression != null && valueExpression.Value != null && valueExpression.Value is string) {
        string value = (string)valueExpression.Value;
        valueExpression.Value = string.Concat(@"$.", value);
        return expression;
      }
      ValueExpression prefix = ExpressionFactory.CreateConstant(@"$.", PrimitiveTypeKind.String, typeId, typeof(string));
      RoutineExpression concat = RoutineExpression.Create("Edm", "Concat", PrimitiveTypeKind.String);
      concat.Expressions().Add(prefix);
      concat.Expressions().Add(expression);
      return concat;
    }

    protected static IRelationalCommandBuilder GenerateLike(RelationalSqlGenerator commandVisitor, FunctionExpression expression) {
      return GenerateLikeWithEscape(commandVisitor, expression, @" LIKE ");
    }

    protected static IRelationalCommandBuilder GenerateILike(RelationalSqlGenerator commandVisitor, FunctionExpression expression) {
      return GenerateLikeWithEscape(commandVisitor, expression, @" ILIKE ");
    }

    /// <summary>
    /// Emits arg0 &lt;comparator&gt; arg1 and appends ESCAPE arg2 only when a third argument exists
    /// and is not a null-kind expression. At least two arguments are expected.
    /// </summary>
    protected static IRelationalCommandBuilder GenerateLikeWithEscape(RelationalSqlGenerator commandVisitor, FunctionExpression expression, string likeSqlComparator) {
      IRelationalCommandBuilder result = GetCommandBuilder(commandVisitor);
      VisitExpression(expression.Expressions()[0], commandVisitor, result);
      result.Append(likeSqlComparator);
      VisitExpression(expression.Expressions()[1], commandVisitor, result);
      if (expression.Expressions().Count == 3) {
        Expression argument = expression.Expressions()[2];
        if (!ExpressionExtensions.IsKind(argument, DbExpressionKind.Null))
        {
          result.Append(@" ESCAPE ");
          VisitExpression(argument, commandVisitor, result);
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the typed view of the argument. It throws when the expression has no typed view or
    /// when its primitive kind is not spatial.
    /// </summary>
    protected static IKindedValue GetValidatedArgumentType(Expression expression, string functionName) {
      IKindedValue checkedExpression = ExpressionExtensions.AsTypedExpression(expression);
      if (checkedExpression == null || !Db2ColumnDefinition.IsSpatial(checkedExpression.PrimitiveKind()))
        throw new InvalidOperationException(string.Format("Unexpected argument type usage in Edm function '{0}'.", functionName));
      return checkedExpression;
    }

  }
}
