/*
 * Turns canonical entity functions and aggregates into DB2 SQL text: string, date and time, math,
 * bitwise and GUID calls, plus BigCount and the deviation and variance aggregates. The static
 * constructor fills shared lookup tables once, and the Get overrides hand those same tables to
 * FunctionTranslatorBase. Each Translate method takes the ExpressionContext and the function or
 * aggregate node. It creates a SqlBuilder, appends fixed SQL and the node's children by position
 * through AppendExpression, and returns the builder. Several translators cast context.ServerInfo
 * to Db2VersionInfo, either to pick SQL by server kind and version or to refuse the call with a
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal partial class Db2CanonicalFunctionTranslator : FunctionTranslatorBase
  {
    /// <summary>
    /// Only forwards the generator to the base class. The instance holds no table of its own,
    /// because every lookup table here is static and shared by all instances.
    /// </summary>
    internal Db2CanonicalFunctionTranslator(Db2SqlGenerator new_generator)
      : base(new_generator)
    {
    }

    /// <summary>
    /// Runs once, before the class is first used. Dictionary.Add throws ArgumentException on a
    /// duplicate key, and a throw here surfaces as a TypeInitializationException that makes the
    /// whole class unusable. So each name may be added only once per table.
    /// </summary>
    static Db2CanonicalFunctionTranslator()
    {
      // All six collections are created before any Add below. propertyTranslators and
      // nonTranslatedNames are never filled, so GetPropertyTranslators and GetNonTranslatedNames
      // return empty tables.
      Db2CanonicalFunctionTranslator.functionNames = new Dictionary<string, string>();
      Db2CanonicalFunctionTranslator.functionTranslators = new Dictionary<string, FunctionTranslator>();
      Db2CanonicalFunctionTranslator.propertyTranslators = new Dictionary<string, FunctionTranslator>();
      Db2CanonicalFunctionTranslator.aggregateNames = new Dictionary<string, string>();
      Db2CanonicalFunctionTranslator.unsupportedNames = new List<string>();
      Db2CanonicalFunctionTranslator.nonTranslatedNames = new List<string>();
      // functionNames holds plain renames: the canonical call becomes the named DB2 function, and
      // no translator method in this class builds custom SQL for it.
      Db2CanonicalFunctionTranslator.functionNames.Add("ToLower", "LOWER");
      Db2CanonicalFunctionTranslator.functionNames.Add("ToUpper", "UPPER");
      // LOCATE returns the 1-based position of the first match, or 0 when nothing is found. The
      // same convention is relied on by the StartsWith and Contains translators below.
      Db2CanonicalFunctionTranslator.functionNames.Add("IndexOf", "LOCATE");
      // functionTranslators maps a canonical name to a delegate that writes the SQL itself. These
      // delegates are used where DB2 needs reordered arguments, extra clamping, a server check or
      // a composed expression.
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Concat", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateConcat));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Substring", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateSubstring));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Left", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateLeft));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Right", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateRight));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Trim", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateTrim));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Contains", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateContains));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("StartsWith", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateStartsWith));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("EndsWith", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateEndsWith));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Length", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateLength));
      // Reverse goes only into unsupportedNames and into no translator table, so this class offers
      // no SQL for it.
      Db2CanonicalFunctionTranslator.unsupportedNames.Add("Reverse");
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CurrentDateTime", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCurrentDateTime));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CurrentUtcDateTime", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCurrentUtcDateTime));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CurrentDateTimeOffset", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCurrentDateTimeOffset));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("GetTotalOffsetMinutes", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateGetTotalOffsetMinutes));
      // One delegate instance serves Year, Month and Day. TranslateDatePart never looks at which
      // name it was called for and passes every call to TranslateDefault; the time-part delegate
      // below works the same way for Hour, Minute and Second.
      FunctionTranslator datePartTranslator = new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDatePart);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Year", datePartTranslator);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Month", datePartTranslator);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Day", datePartTranslator);
      FunctionTranslator timePartTranslator = new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateTimePart);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Hour", timePartTranslator);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Minute", timePartTranslator);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Second", timePartTranslator);
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Millisecond", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateMillisecond));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("TruncateTime", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateTruncateTime));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CreateDateTime", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCreateDateTime));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CreateDateTimeOffset", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCreateDateTimeOffset));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("CreateTime", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCreateTime));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DayOfYear", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDayOfYear));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddYears", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddYears));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddMonths", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddMonths));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddDays", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddDays));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddHours", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddHours));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddMinutes", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddMinutes));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddSeconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddSeconds));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddMilliseconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddMilliseconds));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("AddMicroseconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateAddMicroseconds));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffYears", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffYears));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffMonths", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffMonths));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffDays", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffDays));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffHours", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffHours));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffMinutes", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffMinutes));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffSeconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffSeconds));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffMilliseconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffMilliseconds));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("DiffMicroseconds", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateDiffMicroseconds));
      // Nanosecond add and diff are listed as unsupported. The finest unit the translators here
      // produce is microseconds, through AddMicroseconds and DiffMicroseconds.
      Db2CanonicalFunctionTranslator.unsupportedNames.Add("AddNanoseconds");
      Db2CanonicalFunctionTranslator.unsupportedNames.Add("DiffNanoseconds");
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Ceiling", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateCeiling));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Round", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateRound));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("Truncate", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateTruncate));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("BitwiseAnd", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateBitwiseAnd));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("BitwiseOr", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateBitwiseOr));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("BitwiseXor", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateBitwiseXor));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("BitwiseNot", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateBitwiseNot));
      Db2CanonicalFunctionTranslator.functionTranslators.Add("NewGuid", new FunctionTranslator(Db2CanonicalFunctionTranslator.TranslateNewGuid));
      // The aggregate translator table is created here, after the function tables. It must exist
      // before its Add calls, just as the tables created at the top of the constructor must.
      Db2CanonicalFunctionTranslator.aggregateTranslators = new Dictionary<string, AggregateTranslator>();
      Db2CanonicalFunctionTranslator.aggregateTranslators.Add("BigCount", new AggregateTranslator(Db2CanonicalFunctionTranslator.TranslateBigCount));
      Db2CanonicalFunctionTranslator.aggregateTranslators.Add("StDev", new AggregateTranslator(Db2CanonicalFunctionTranslator.TranslateStDev));
      Db2CanonicalFunctionTranslator.aggregateTranslators.Add("StDevP", new AggregateTranslator(Db2CanonicalFunctionTranslator.TranslateStDevP));
      Db2CanonicalFunctionTranslator.aggregateTranslators.Add("Var", new AggregateTranslator(Db2CanonicalFunctionTranslator.TranslateVar));
      // VarP is a plain rename to VARIANCE, which is the population variance. Var goes through
      // TranslateVar instead, because the sample variance needs extra work on some servers.
      Db2CanonicalFunctionTranslator.aggregateNames.Add("VarP", "VARIANCE");
    }

    /// <summary>
    /// Each Get override returns the same static instance on every call, not a copy. A change made
    /// through any returned table therefore shows up in every translator instance.
    /// </summary>
    protected override Dictionary<string, string> GetFunctionNames()
    {
      return Db2CanonicalFunctionTranslator.functionNames;
    }

    protected override Dictionary<string, FunctionTranslator> GetFunctionTranslators()
    {
      return Db2CanonicalFunctionTranslator.functionTranslators;
    }

    protected override Dictionary<string, FunctionTranslator> GetPropertyTranslators()
    {
      return Db2CanonicalFunctionTranslator.propertyTranslators;
    }

    protected override Dictionary<string, string> GetAggregateNames()
    {
      return Db2CanonicalFunctionTranslator.aggregateNames;
    }

    protected override Dictionary<string, AggregateTranslator> GetAggregateTranslators()
    {
      return Db2CanonicalFunctionTranslator.aggregateTranslators;
    }

    protected override List<string> GetUnsupportedNames()
    {
      return Db2CanonicalFunctionTranslator.unsupportedNames;
    }

    protected override List<string> GetNonTranslatedNames()
    {
      return Db2CanonicalFunctionTranslator.nonTranslatedNames;
    }

    /// <summary>
    /// Emits the two arguments joined by the syntax's concat operator, for example a || b. No
    /// parentheses are added around the pair, so its binding inside a larger expression depends on
    /// the surrounding SQL.
    /// </summary>
    private static IStatementWriter TranslateConcat(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      return result;
    }

    /// <summary>
    /// Emits SUBSTR(s, start, MIN(LENGTH(s) - start + 1, length)), which caps the requested length
    /// at the characters left from start. Example: a 10-character s with start 8 and length 5 gives
    /// MIN(10 - 8 + 1, 5) = 3, so SUBSTR reads 3 characters and does not run past the end.
    /// </summary>
    private static IStatementWriter TranslateSubstring(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("SUBSTR(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      // The first argument is written a second time inside LENGTH, so its SQL text appears twice
      // in the output. The same holds for the start argument.
      result.Append("MIN(LENGTH(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().MinusOperator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(EntityProviderConfig.Syntax().PlusOperator());
      result.Append("1");
      result.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
      result.Append("))");
      return result;
    }

    /// <summary>
    /// Emits LEFT(s, MIN(LENGTH(s), n)), so the count never exceeds the string's length. Example:
    /// for a 4-character s and n = 10, the call becomes LEFT(s, 4).
    /// </summary>
    private static IStatementWriter TranslateLeft(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("LEFT(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("MIN(LENGTH(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append("))");
      return result;
    }

    /// <summary>
    /// Mirrors TranslateLeft with RIGHT. The count is capped at LENGTH(s) in the same way, and the
    /// string argument is again written twice.
    /// </summary>
    private static IStatementWriter TranslateRight(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("RIGHT(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("MIN(LENGTH(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append("))");
      return result;
    }

    /// <summary>
    /// Emits STRIP(s, BOTH), which removes blanks from both ends of the string. Only the first
    /// child is read.
    /// </summary>
    private static IStatementWriter TranslateTrim(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("STRIP(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("BOTH)");
      return result;
    }

    /// <summary>
    /// Produces an integer 1 or 0 rather than a bare predicate. LOCATE returns 1 only when the
    /// prefix starts at the first character. Example: LOCATE('ab', 'abc') = 1 gives 1, while
    /// LOCATE('bc', 'abc') = 2 gives 0.
    /// </summary>
    private static IStatementWriter TranslateStartsWith(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("CASE ");
      Db2CanonicalFunctionTranslator.AppendStartsWithLocate(result, context, function);
      result.Append(" WHEN 1 THEN 1 ELSE 0 END");
      return result;
    }

    /// <summary>
    /// LOCATE takes the search string first, so child 1 (the prefix) is written before child 0 (the
    /// string searched). Swapping them would search for the whole string inside the prefix.
    /// </summary>
    private static void AppendStartsWithLocate(SqlBuilder builder, ExpressionContext context, FunctionExpression function)
    {
      builder.Append("LOCATE(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, builder);
      builder.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, builder);
      builder.Append(")");
    }

    /// <summary>
    /// Any nonzero LOCATE position means the substring occurs somewhere, so only 0 maps to 0.
    /// Example: LOCATE('b', 'abc') = 2 gives 1.
    /// </summary>
    private static IStatementWriter TranslateContains(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("CASE ");
      Db2CanonicalFunctionTranslator.AppendContainsLocate(result, context, function);
      result.Append(" WHEN 0 THEN 0 ELSE 1 END");
      return result;
    }

    /// <summary>
    /// Writes the same LOCATE(child 1, child 0) text as AppendStartsWithLocate: the searched-for
    /// value first, then the string.
    /// </summary>
    private static void AppendContainsLocate(SqlBuilder builder, ExpressionContext context, FunctionExpression function)
    {
      builder.Append("LOCATE(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, builder);
      builder.Append(EntityProviderConfig.Syntax().Separator());
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, builder);
      builder.Append(")");
    }

    /// <summary>
    /// Wraps the comparison built by AppendEndsWithCondition in a searched CASE, so the result is 1
    /// or 0 like StartsWith and Contains.
    /// </summary>
    private static IStatementWriter TranslateEndsWith(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("CASE WHEN ");
      Db2CanonicalFunctionTranslator.AppendEndsWithCondition(result, context, function);
      result.Append(" THEN 1 ELSE 0 END");
      return result;
    }

    /// <summary>
    /// Writes RIGHT(s, MIN(LENGTH(s), LENGTH(suffix))) = suffix. Example: s = 'hello' and suffix =
    /// 'llo' give RIGHT('hello', 3) = 'llo', which matches. The MIN keeps RIGHT's count within s
    /// when the suffix is longer than s. Both arguments are written twice.
    /// </summary>
    private static void AppendEndsWithCondition(SqlBuilder builder, ExpressionContext context, FunctionExpression function)
    {
      builder.Append("RIGHT(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, builder);
      builder.Append(EntityProviderConfig.Syntax().Separator());
      builder.Append("MIN(LENGTH(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, builder);
      builder.Append(")");
      builder.Append(EntityProviderConfig.Syntax().Separator());
      builder.Append("LENGTH(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, builder);
      // The three closing parentheses end LENGTH, MIN and RIGHT, in that order, before the equals
      // operator.
      builder.Append(")))");
      builder.Append(EntityProviderConfig.Syntax().EqualsOperator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, builder);
    }

    /// <summary>
    /// Length has its own table entry, but it only passes the call to the base class's default
    /// translation.
    /// </summary>
    private static IStatementWriter TranslateLength(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    /// <summary>
    /// Reads the CURRENT TIMESTAMP special register. The function's children are not used.
    /// </summary>
    private static IStatementWriter TranslateCurrentDateTime(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("CURRENT TIMESTAMP");
      return result;
    }

    /// <summary>
    /// Subtracts the CURRENT TIMEZONE duration from the local CURRENT TIMESTAMP. The outer
    /// parentheses keep the subtraction together as one operand wherever the result is placed.
    /// </summary>
    private static IStatementWriter TranslateCurrentUtcDateTime(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("(CURRENT TIMESTAMP");
      result.Append(EntityProviderConfig.Syntax().MinusOperator());
      result.Append("CURRENT TIMEZONE)");
      return result;
    }

    /// <summary>
    /// When HasMerge is false, the exception is thrown before any SQL is built. The cast throws
    /// InvalidCastException if ServerInfo is not a Db2VersionInfo.
    /// </summary>
    private static IStatementWriter TranslateCurrentDateTimeOffset(ExpressionContext context, FunctionExpression function)
    {
      if (!((Db2VersionInfo) context.ServerInfo).HasMerge)
        throw Db2CanonicalFunctionTranslator.CreateUnsupportedException(function);
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("CURRENT TIMESTAMP WITH TIME ZONE");
      return result;
    }

    /// <summary>
    /// Guarded by the same HasMerge check. The SQL passes TIMESTAMPDIFF the same code 4 that
    /// TranslateDiffMinutes gives DiffInterval. The operand is the CHAR form of TIMESTAMP_TZ(x)
    /// minus a copy of x's timestamp part rebuilt with a '-00:00' zone. The argument x is written
    /// twice.
    /// </summary>
    private static IStatementWriter TranslateGetTotalOffsetMinutes(ExpressionContext context, FunctionExpression function)
    {
      if (!((Db2VersionInfo) context.ServerInfo).HasMerge)
        throw Db2CanonicalFunctionTranslator.CreateUnsupportedException(function);
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("TIMESTAMPDIFF(4");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("CHAR(TIMESTAMP_TZ(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().MinusOperator());
      // The inner TIMESTAMP(TIMESTAMP_TZ(x)) drops the zone. The outer TIMESTAMP_TZ with '-00:00'
      // attaches a zero offset to that bare timestamp, giving the value the original is measured
      // against.
      result.Append("TIMESTAMP_TZ(TIMESTAMP(TIMESTAMP_TZ(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append("))");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("'-00:00')))");
      return result;
    }

    /// <summary>
    /// Shared by Year, Month and Day. It passes every call to the default translation, so the
    /// function name chosen by the base class decides the SQL.
    /// </summary>
    private static IStatementWriter TranslateDatePart(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    private static IStatementWriter TranslateTimePart(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    private static IStatementWriter TranslateMillisecond(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      // MICROSECOND yields 0 to 999999. It is widened to DEC(31,6) so that the division by 1000
      // keeps its fraction, and the result is truncated to 0 places before INT. Example: 123456
      // microseconds / 1000 = 123.456, which truncates to 123 ms.
      result.Append("INT(TRUNCATE(DEC(MICROSECOND(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("31");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("6)");
      result.Append(EntityProviderConfig.Syntax().DivideOperator());
      result.Append("1000");
      result.Append(EntityProviderConfig.Syntax().Separator());
      // The 0 is TRUNCATE's decimal-place count. The two closing parentheses end TRUNCATE and then
      // INT.
      result.Append("0))");
      return result;
    }

    /// <summary>
    /// TRUNC_TIMESTAMP is named here, and the base helper decides how the arguments are written
    /// into the call.
    /// </summary>
    private static IStatementWriter TranslateTruncateTime(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateAsFunction(context, function, "TRUNC_TIMESTAMP");
    }

    /// <summary>
    /// Builds a text timestamp of the form year-MM-DD HH:MM:SS.ffffff from children 0 to 5 (year,
    /// month, day, hour, minute, second) and passes it to TIMESTAMP. A different child count would
    /// shift the fields or fail on indexing.
    /// </summary>
    private static IStatementWriter TranslateCreateDateTime(ExpressionContext context, FunctionExpression function)
    {
      Db2VersionInfo versionInfo = (Db2VersionInfo) context.ServerInfo;
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      // CHAR of a number is blank-padded on the right, and RTRIM removes that padding. The year is
      // not zero-padded, unlike the later fields.
      result.Append("TIMESTAMP(RTRIM(CHAR(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append("))");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\'-\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      // DIGITS gives a zero-padded digit string without a sign, and RIGHT keeps its last two
      // characters. Example: month 3 becomes '03'. Only the last two digits survive, so 123 would
      // become '23'.
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\'-\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\' \'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[3], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[4], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      // The seconds may carry a fraction, so they are formatted per server. STRIP removes any
      // leading or trailing blanks the formatted seconds carry before the text reaches TIMESTAMP.
      result.Append("STRIP(");
      // For the Sequence server kind, major version 10 and above use VARCHAR_FORMAT with a
      // two-digit, six-decimal pattern. Older versions round to 6 places and cast to DEC(8,6),
      // which leaves room for exactly two integer digits; for example, 7.25 becomes 7.250000.
      if (versionInfo.ServerType == Db2TargetKind.Sequence)
      {
        if (versionInfo.Version.Major >= 10)
        {
          result.Append("VARCHAR_FORMAT(");
          FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("\'00.000000\')");
        }
        else
        {
          result.Append("CHAR(DEC(ROUND(");
          FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("6)");
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("8");
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("6))");
        }
      }
      else if (versionInfo.ServerType == Db2TargetKind.Default && (versionInfo.Version.Major >= 10 || versionInfo.Version.Major == 9 && versionInfo.Version.Minor >= 6))
      {
        result.Append("VARCHAR_FORMAT(");
        FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("\'00.000000\')");
      }
      else
      {
        // Builds the integer seconds and the fraction separately. DIGITS of a DEC(31,6) value
        // gives 31 digits without a decimal point, so the last 6 are the fraction. Example: 7.25
        // gives '07' from CAST AS INT and '250000' from the fraction, joined as '07.250000'.
        result.Append("RIGHT(DIGITS(CAST(");
        FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
        result.Append(" AS INT))");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("2)");
        result.Append(EntityProviderConfig.Syntax().ConcatOperator());
        result.Append("\'.\'");
        result.Append(EntityProviderConfig.Syntax().ConcatOperator());
        result.Append("RIGHT(DIGITS(DEC(ROUND(");
        FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6)");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("31");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6))");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6)");
      }
      // Closes STRIP and then the outer TIMESTAMP opened at the start.
      result.Append("))");
      return result;
    }

    /// <summary>
    /// Builds the same date and time text as TranslateCreateDateTime, but always formats the
    /// seconds with VARCHAR_FORMAT. It then passes a sign-hours-minutes offset from child 6 as
    /// TIMESTAMP_TZ's second argument. It is refused when HasMerge is false.
    /// </summary>
    private static IStatementWriter TranslateCreateDateTimeOffset(ExpressionContext context, FunctionExpression function)
    {
      if (!((Db2VersionInfo) context.ServerInfo).HasMerge)
        throw Db2CanonicalFunctionTranslator.CreateUnsupportedException(function);
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("TIMESTAMP_TZ(TIMESTAMP(RTRIM(CHAR(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append("))");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\'-\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\'-\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\' \'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[3], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[4], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("STRIP(VARCHAR_FORMAT(");
      FunctionTranslatorBase.AppendExpression(function.Children()[5], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      // This literal closes VARCHAR_FORMAT, STRIP and TIMESTAMP, then opens the offset argument.
      // The sign is chosen explicitly because DIGITS below drops it.
      result.Append("\'00.000000\'))), CASE WHEN ");
      FunctionTranslatorBase.AppendExpression(function.Children()[6], context, result);
      result.Append(" < 0 THEN \'-\' ELSE \'+\' END");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      // Hours are the offset divided by 60, and minutes are MOD(offset, 60); both pass through
      // DIGITS, which drops the sign. Example with integer minutes: -330 gives '-', -330 / 60 = -5
      // → '05', and MOD(-330, 60) = -30 → '30', so the offset is '-05:30'. Likewise, 345 gives
      // '+05:45'.
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[6], context, result);
      result.Append(EntityProviderConfig.Syntax().DivideOperator());
      result.Append("60)");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(MOD(");
      FunctionTranslatorBase.AppendExpression(function.Children()[6], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("60))");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2))");
      return result;
    }

    /// <summary>
    /// Puts a fixed date prefix in front of HH:MM:SS.ffffff, built from children 0 to 2 (hour,
    /// minute, second), so TIMESTAMP receives a complete value. TIME then keeps only the time
    /// portion.
    /// </summary>
    private static IStatementWriter TranslateCreateTime(ExpressionContext context, FunctionExpression function)
    {
      Db2VersionInfo versionInfo = (Db2VersionInfo) context.ServerInfo;
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("TIME(TIMESTAMP(\'0001-01-01 \'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("RIGHT(DIGITS(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("2)");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("\':\'");
      result.Append(EntityProviderConfig.Syntax().ConcatOperator());
      result.Append("STRIP(");
      // Picks the seconds format with the same server-kind and version rules as
      // TranslateCreateDateTime, here applied to child 2.
      if (versionInfo.ServerType == Db2TargetKind.Sequence)
      {
        if (versionInfo.Version.Major >= 10)
        {
          result.Append("VARCHAR_FORMAT(");
          FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("\'00.000000\')");
        }
        else
        {
          result.Append("CHAR(DEC(ROUND(");
          FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("6)");
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("8");
          result.Append(EntityProviderConfig.Syntax().Separator());
          result.Append("6))");
        }
      }
      else if (versionInfo.ServerType == Db2TargetKind.Default && (versionInfo.Version.Major >= 10 || versionInfo.Version.Major == 9 && versionInfo.Version.Minor >= 6))
      {
        result.Append("VARCHAR_FORMAT(");
        FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("\'00.000000\')");
      }
      else
      {
        result.Append("RIGHT(DIGITS(CAST(");
        FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
        result.Append(" AS INT))");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("2)");
        result.Append(EntityProviderConfig.Syntax().ConcatOperator());
        result.Append("\'.\'");
        result.Append(EntityProviderConfig.Syntax().ConcatOperator());
        result.Append("RIGHT(DIGITS(DEC(ROUND(");
        FunctionTranslatorBase.AppendExpression(function.Children()[2], context, result);
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6)");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("31");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6))");
        result.Append(EntityProviderConfig.Syntax().Separator());
        result.Append("6)");
      }
      // Closes STRIP, TIMESTAMP and TIME, in that order.
      result.Append(")))");
      return result;
    }

    /// <summary>
    /// DayOfYear is kept in the table but goes to the default translation.
    /// </summary>
    private static IStatementWriter TranslateDayOfYear(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    /// <summary>
    /// Emits a DB2 labeled duration, (t + n UNITS), with child 0 as the timestamp and child 1 as
    /// the count. The plural is formed by appending S to the unit. Example: AddMonths(t, 3) becomes
    /// (t + 3 MONTHS). The parentheses keep the sum together as one operand.
    /// </summary>
    private static IStatementWriter AddInterval(ExpressionContext context, FunctionExpression function, string unit)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().PlusOperator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(" ");
      result.Append(unit);
      result.Append("S)");
      return result;
    }

    /// <summary>
    /// Each Add wrapper passes the singular unit name only; AddInterval appends the plural S.
    /// </summary>
    private static IStatementWriter TranslateAddYears(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "YEAR");
    }

    private static IStatementWriter TranslateAddMonths(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "MONTH");
    }

    private static IStatementWriter TranslateAddDays(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "DAY");
    }

    private static IStatementWriter TranslateAddHours(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "HOUR");
    }

    private static IStatementWriter TranslateAddMinutes(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "MINUTE");
    }

    private static IStatementWriter TranslateAddSeconds(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.AddInterval(context, function, "SECOND");
    }

    /// <summary>
    /// Converts milliseconds to a microsecond duration by multiplying by 1000. Example: adding 5
    /// gives t + (5 * 1000) MICROSECONDS. Unlike AddInterval, the sum has no outer parentheses.
    /// </summary>
    private static IStatementWriter TranslateAddMilliseconds(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().PlusOperator());
      result.Append("(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(EntityProviderConfig.Syntax().MultiplyOperator());
      result.Append("1000) MICROSECONDS");
      return result;
    }

    /// <summary>
    /// Adds the count directly as MICROSECONDS. No scaling is done and no parentheses are added.
    /// </summary>
    private static IStatementWriter TranslateAddMicroseconds(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().PlusOperator());
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(" MICROSECONDS");
      return result;
    }

    /// <summary>
    /// Emits TIMESTAMPDIFF(code, CHAR(TIMESTAMP(b) - TIMESTAMP(a))), where b is child 1 and a is
    /// child 0, so a later second argument gives a positive count. Subtracting two timestamps
    /// yields a duration, and CHAR turns it into the string operand. The method returns SqlBuilder
    /// so that TranslateDiffMilliseconds can append to it.
    /// </summary>
    private static SqlBuilder DiffInterval(ExpressionContext context, FunctionExpression function, string intervalCode)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("TIMESTAMPDIFF(");
      result.Append(intervalCode);
      result.Append(EntityProviderConfig.Syntax().Separator());
      result.Append("CHAR(TIMESTAMP(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append(")");
      result.Append(EntityProviderConfig.Syntax().MinusOperator());
      result.Append("TIMESTAMP(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")))");
      return result;
    }

    /// <summary>
    /// The callers pass these codes: 256 for years, 64 for months, 8 for hours, 4 for minutes, 2
    /// for seconds, and 1 for both milliseconds and microseconds.
    /// </summary>
    private static IStatementWriter TranslateDiffYears(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "256");
    }

    private static IStatementWriter TranslateDiffMonths(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "64");
    }

    /// <summary>
    /// Subtracts DAYS of the two timestamps instead of calling TIMESTAMPDIFF, so it counts
    /// calendar-day boundaries and ignores the time of day. Example: 23:00 on one day to 01:00 on
    /// the next gives 1.
    /// </summary>
    private static IStatementWriter TranslateDiffDays(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("(DAYS(TIMESTAMP(");
      FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      result.Append("))");
      result.Append(EntityProviderConfig.Syntax().MinusOperator());
      result.Append("DAYS(TIMESTAMP(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(")))");
      return result;
    }

    private static IStatementWriter TranslateDiffHours(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "8");
    }

    private static IStatementWriter TranslateDiffMinutes(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "4");
    }

    private static IStatementWriter TranslateDiffSeconds(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "2");
    }

    /// <summary>
    /// Takes the microsecond count and divides it by 1000. TIMESTAMPDIFF returns an integer, so the
    /// division truncates; for example, 2,500,999 microseconds gives 2500. The divisor is appended
    /// after TIMESTAMPDIFF's closing parenthesis, so it applies to the whole call.
    /// </summary>
    private static IStatementWriter TranslateDiffMilliseconds(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder from = Db2CanonicalFunctionTranslator.DiffInterval(context, function, "1");
      from.Append(EntityProviderConfig.Syntax().DivideOperator());
      from.Append("1000");
      return from;
    }

    private static IStatementWriter TranslateDiffMicroseconds(ExpressionContext context, FunctionExpression function)
    {
      return Db2CanonicalFunctionTranslator.DiffInterval(context, function, "1");
    }

    /// <summary>
    /// Ceiling goes to the default translation.
    /// </summary>
    private static IStatementWriter TranslateCeiling(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    /// <summary>
    /// Always emits two arguments. For a one-argument call the places default to 0, so Round(x)
    /// becomes ROUND(x, 0). Otherwise the second child is written, so Round(x, 2) becomes ROUND(x,
    /// 2).
    /// </summary>
    private static IStatementWriter TranslateRound(ExpressionContext context, FunctionExpression function)
    {
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      result.Append("ROUND(");
      FunctionTranslatorBase.AppendExpression(function.Children()[0], context, result);
      result.Append(EntityProviderConfig.Syntax().Separator());
      if (function.Children().Count == 1)
      {
        result.Append("0");
      }
      else
      {
        FunctionTranslatorBase.AppendExpression(function.Children()[1], context, result);
      }
      result.Append(")");
      return result;
    }

    /// <summary>
    /// Truncate goes to the default translation, like Ceiling.
    /// </summary>
    private static IStatementWriter TranslateTruncate(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateDefault(context, function);
    }

    /// <summary>
    /// The four bitwise translators name the DB2 function (BITAND, BITOR, BITXOR, BITNOT), and the
    /// base helper writes the arguments.
    /// </summary>
    private static IStatementWriter TranslateBitwiseAnd(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateAsFunction(context, function, "BITAND");
    }

    private static IStatementWriter TranslateBitwiseOr(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateAsFunction(context, function, "BITOR");
    }

    private static IStatementWriter TranslateBitwiseXor(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateAsFunction(context, function, "BITXOR");
    }

    private static IStatementWriter TranslateBitwiseNot(ExpressionContext context, FunctionExpression function)
    {
      return FunctionTranslatorBase.TranslateAsFunction(context, function, "BITNOT");
    }

    private static IStatementWriter TranslateNewGuid(ExpressionContext context, FunctionExpression function)
    {
      Db2VersionInfo versionInfo = (Db2VersionInfo) context.ServerInfo;
      SqlBuilder result = FunctionTranslatorBase.CreateSqlBuilder(context);
      // The GUID is formed from GENERATE_UNIQUE's 13 bytes plus three random bytes, then
      // cast to a 16-byte binary type. BINARY(16) is used on servers that report sequences, and
      // CHAR(16) FOR BIT DATA on the others.
      result.Append("CAST(GENERATE_UNIQUE()");
      // Three iterations append three CHR(RAND() * 255) pieces, so each random byte lies in
      // 0..254.
      for (int index = 1; index <= 3; ++index)
      {
        result.Append(EntityProviderConfig.Syntax().ConcatOperator());
        result.Append("CHR(CAST(RAND()");
        result.Append(EntityProviderConfig.Syntax().MultiplyOperator());
        result.Append("255 AS SMALLINT))");
      }
      result.Append(" AS ");
      if (versionInfo.HasSequences)
        result.Append("BINARY(16)");
      else
        result.Append("CHAR(16) FOR BIT DATA");
      result.Append(")");
      return result;
    }

    /// <summary>
    /// Maps BigCount to COUNT_BIG, the DB2 count aggregate that returns BIGINT. The base
    /// TranslateAggregate writes the argument.
    /// </summary>
    private static IStatementWriter TranslateBigCount(ExpressionContext context, AggregateCall aggregate)
    {
      Db2VersionInfo versionInfo = (Db2VersionInfo) context.ServerInfo;
      return FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "COUNT_BIG");
    }

    /// <summary>
    /// On the Default server kind, it takes SQRT of the expression TranslateVar builds. That works
    /// because TranslateVar applies the same Default check and so returns its expression form.
    /// Example: values 2 and 4 have sample variance 2, so the result is SQRT(2). Other server kinds
    /// use STDDEV_SAMP directly.
    /// </summary>
    private static IStatementWriter TranslateStDev(ExpressionContext context, AggregateCall aggregate)
    {
      if (((Db2VersionInfo) context.ServerInfo).ServerType == Db2TargetKind.Default)
      {
        SqlBuilder fromExpression = FunctionTranslatorBase.CreateSqlBuilder(context);
        fromExpression.Append("SQRT(");
        fromExpression.Append(Db2CanonicalFunctionTranslator.TranslateVar(context, aggregate));
        fromExpression.Append(")");
        return fromExpression;
      }
      return FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "STDDEV_SAMP");
    }

    /// <summary>
    /// STDDEV is the population deviation, the counterpart of VarP's VARIANCE.
    /// </summary>
    private static IStatementWriter TranslateStDevP(ExpressionContext context, AggregateCall aggregate)
    {
      return FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "STDDEV");
    }

    /// <summary>
    /// On the Default kind, it turns the population VARIANCE into a sample variance by multiplying
    /// by COUNT and dividing by COUNT - 1. Example: values 2 and 4 give 1 * 2 / (2 - 1) = 2. With a
    /// single row the divisor is zero. The aggregate's argument is written three times.
    /// </summary>
    private static IStatementWriter TranslateVar(ExpressionContext context, AggregateCall aggregate)
    {
      if (((Db2VersionInfo) context.ServerInfo).ServerType == Db2TargetKind.Default)
      {
        SqlBuilder fromExpression = FunctionTranslatorBase.CreateSqlBuilder(context);
        fromExpression.Append(FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "VARIANCE"));
        fromExpression.Append(EntityProviderConfig.Syntax().MultiplyOperator());
        fromExpression.Append(FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "COUNT"));
        fromExpression.Append(EntityProviderConfig.Syntax().DivideOperator());
        fromExpression.Append("(");
        fromExpression.Append(FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "COUNT"));
        fromExpression.Append(EntityProviderConfig.Syntax().MinusOperator());
        fromExpression.Append("1)");
        return fromExpression;
      }
      return FunctionTranslatorBase.TranslateAggregate(context, aggregate, (object) "VARIANCE_SAMP");
    }

    /// <summary>
    /// Only builds the exception; every caller throws it. An EdmCanonicalFunction is named by
    /// FunctionName in a message saying the connected server lacks it. Any other function is named
    /// by its Label.
    /// </summary>
    private static NotSupportedException CreateUnsupportedException(FunctionExpression function)
    {
      if (function is EdmCanonicalFunction)
        return new NotSupportedException(string.Format("The EDM canonical function '{0}' is not supported by the connected server.", (object) ((EdmCanonicalFunction) function).FunctionName()));
      return new NotSupportedException(string.Format("The function '{0}' is not supported.", (object) function.Label()));
    }
  }
}
