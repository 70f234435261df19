/*
 * Translates canonical function calls from LINQ queries into DB2 SQL text for a relational SQL
 * generator. A static constructor fills shared lookup tables once: plain renames, per-function
 * handler delegates, and names that are rejected outright. The overrides hand those tables to the
 * EdmFunctionGenerator base. Each handler gets a command builder from the generator, visits the
 * call's arguments into it in a chosen order, and appends DB2 keywords and operators between them.
 * Some handlers cast the generator's storage to Db2VersionInfo to decide whether to throw
 * NotSupportedException or which DB2 syntax to emit.
 */
using System.Collections.Generic;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using Microsoft.EntityFrameworkCore.Query;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// DB2 flavour of EdmFunctionGenerator that only supplies lookup tables and static handler
  /// methods. It keeps no per-instance state, so every instance shares the same tables.
  /// </summary>
  internal class Db2FunctionTranslator : EdmFunctionGenerator
  {
    /// <summary>
    /// Maps a canonical name to a DB2 function name where only the name changes. It is shared by
    /// all instances and filled once in the static constructor.
    /// </summary>
    private static readonly Dictionary<string, string> simpleFunctionNames = new Dictionary<string, string>();
    /// <summary>
    /// Maps a canonical name to the static handler that writes its SQL. Several keys can share one
    /// delegate, and the handler does not receive the key. Dictionary.Add throws on a repeated key,
    /// and inside the static constructor that surfaces as a TypeInitializationException, so each
    /// name may be registered only once.
    /// </summary>
    private static readonly Dictionary<string, EdmFunctionGenerator.FunctionHandler> binaryFunctionHandlers = new Dictionary<string, EdmFunctionGenerator.FunctionHandler>();
    /// <summary>
    /// Handler table exposed through GetEdmFunctionHandlers. The static constructor adds nothing to
    /// it.
    /// </summary>
    private static readonly Dictionary<string, EdmFunctionGenerator.FunctionHandler> edmFunctionHandlers = new Dictionary<string, EdmFunctionGenerator.FunctionHandler>();
    /// <summary>
    /// Alias table exposed through GetFunctionAliases. The static constructor adds nothing to it.
    /// </summary>
    private static readonly Dictionary<string, string> functionAliases = new Dictionary<string, string>();
    /// <summary>
    /// Canonical names that DB2 translation rejects outright. A name listed here gets no entry in
    /// the handler tables.
    /// </summary>
    private static readonly List<string> unsupportedFunctions = new List<string>();
    /// <summary>
    /// Reserved-name list exposed through GetReservedNames. The static constructor adds nothing to
    /// it.
    /// </summary>
    private static readonly List<string> reservedNames = new List<string>();

    /// <summary>
    /// Passes the generator to the base. Everything else this class provides is static.
    /// </summary>
    internal Db2FunctionTranslator(Db2SqlGenerator generator)
      : base(generator)
    {
    }

    /// <summary>
    /// Runs once per application domain before first use and fills the shared tables. Every name
    /// appears at most once across the handler table, which Dictionary.Add requires.
    /// </summary>
    static Db2FunctionTranslator()
    {
      simpleFunctionNames.Add("ToLower", "LOWER");
      simpleFunctionNames.Add("ToUpper", "UPPER");
      // Only the name changes here: IndexOf becomes LOCATE, and the base decides how the arguments
      // are written.
      simpleFunctionNames.Add("IndexOf", "LOCATE");
      binaryFunctionHandlers.Add("Concat", new EdmFunctionGenerator.FunctionHandler(Concat));
      binaryFunctionHandlers.Add("Substring", new EdmFunctionGenerator.FunctionHandler(Substring));
      binaryFunctionHandlers.Add("Left", new EdmFunctionGenerator.FunctionHandler(Left));
      binaryFunctionHandlers.Add("Right", new EdmFunctionGenerator.FunctionHandler(Right));
      binaryFunctionHandlers.Add("Trim", new EdmFunctionGenerator.FunctionHandler(Trim));
      binaryFunctionHandlers.Add("Contains", new EdmFunctionGenerator.FunctionHandler(Contains));
      binaryFunctionHandlers.Add("StartsWith", new EdmFunctionGenerator.FunctionHandler(StartsWith));
      binaryFunctionHandlers.Add("EndsWith", new EdmFunctionGenerator.FunctionHandler(EndsWith));
      binaryFunctionHandlers.Add("Length", new EdmFunctionGenerator.FunctionHandler(Length));
      // Reverse gets no DB2 translation and is listed as unsupported.
      unsupportedFunctions.Add("Reverse");
      binaryFunctionHandlers.Add("CurrentDateTime", new EdmFunctionGenerator.FunctionHandler(CurrentDateTime));
      binaryFunctionHandlers.Add("CurrentUtcDateTime", new EdmFunctionGenerator.FunctionHandler(CurrentUtcDateTime));
      binaryFunctionHandlers.Add("CurrentDateTimeOffset", new EdmFunctionGenerator.FunctionHandler(CurrentDateTimeOffset));
      binaryFunctionHandlers.Add("GetTotalOffsetMinutes", new EdmFunctionGenerator.FunctionHandler(GetTotalOffsetMinutes));
      // Year, Month and Day share one delegate. DatePart cannot tell them apart from the key, so
      // it relies on the function expression itself.
      EdmFunctionGenerator.FunctionHandler datePartHandler = new EdmFunctionGenerator.FunctionHandler(DatePart);
      binaryFunctionHandlers.Add("Year", datePartHandler);
      binaryFunctionHandlers.Add("Month", datePartHandler);
      binaryFunctionHandlers.Add("Day", datePartHandler);
      // Hour, Minute and Second share one delegate, the same way the date parts do.
      EdmFunctionGenerator.FunctionHandler timePartHandler = new EdmFunctionGenerator.FunctionHandler(TimePart);
      binaryFunctionHandlers.Add("Hour", timePartHandler);
      binaryFunctionHandlers.Add("Minute", timePartHandler);
      binaryFunctionHandlers.Add("Second", timePartHandler);
      binaryFunctionHandlers.Add("Millisecond", new EdmFunctionGenerator.FunctionHandler(Millisecond));
      binaryFunctionHandlers.Add("TruncateTime", new EdmFunctionGenerator.FunctionHandler(TruncateTime));
      binaryFunctionHandlers.Add("CreateDateTime", new EdmFunctionGenerator.FunctionHandler(CreateDateTime));
      binaryFunctionHandlers.Add("CreateDateTimeOffset", new EdmFunctionGenerator.FunctionHandler(CreateDateTimeOffset));
      binaryFunctionHandlers.Add("CreateTime", new EdmFunctionGenerator.FunctionHandler(CreateTime));
      binaryFunctionHandlers.Add("DayOfYear", new EdmFunctionGenerator.FunctionHandler(DayOfYear));
      binaryFunctionHandlers.Add("AddYears", new EdmFunctionGenerator.FunctionHandler(AddYears));
      binaryFunctionHandlers.Add("AddMonths", new EdmFunctionGenerator.FunctionHandler(AddMonths));
      binaryFunctionHandlers.Add("AddDays", new EdmFunctionGenerator.FunctionHandler(AddDays));
      binaryFunctionHandlers.Add("AddHours", new EdmFunctionGenerator.FunctionHandler(AddHours));
      binaryFunctionHandlers.Add("AddMinutes", new EdmFunctionGenerator.FunctionHandler(AddMinutes));
      binaryFunctionHandlers.Add("AddSeconds", new EdmFunctionGenerator.FunctionHandler(AddSeconds));
      binaryFunctionHandlers.Add("AddMilliseconds", new EdmFunctionGenerator.FunctionHandler(AddMilliseconds));
      binaryFunctionHandlers.Add("AddMicroseconds", new EdmFunctionGenerator.FunctionHandler(AddMicroseconds));
      binaryFunctionHandlers.Add("DiffYears", new EdmFunctionGenerator.FunctionHandler(DiffYears));
      binaryFunctionHandlers.Add("DiffMonths", new EdmFunctionGenerator.FunctionHandler(DiffMonths));
      binaryFunctionHandlers.Add("DiffDays", new EdmFunctionGenerator.FunctionHandler(DiffDays));
      binaryFunctionHandlers.Add("DiffHours", new EdmFunctionGenerator.FunctionHandler(DiffHours));
      binaryFunctionHandlers.Add("DiffMinutes", new EdmFunctionGenerator.FunctionHandler(DiffMinutes));
      binaryFunctionHandlers.Add("DiffSeconds", new EdmFunctionGenerator.FunctionHandler(DiffSeconds));
      binaryFunctionHandlers.Add("DiffMilliseconds", new EdmFunctionGenerator.FunctionHandler(DiffMilliseconds));
      binaryFunctionHandlers.Add("DiffMicroseconds", new EdmFunctionGenerator.FunctionHandler(DiffMicroseconds));
      // There is no nanosecond translation. The microsecond variants above are the finest unit
      // handled.
      unsupportedFunctions.Add("AddNanoseconds");
      unsupportedFunctions.Add("DiffNanoseconds");
      binaryFunctionHandlers.Add("Ceiling", new EdmFunctionGenerator.FunctionHandler(Ceiling));
      binaryFunctionHandlers.Add("Round", new EdmFunctionGenerator.FunctionHandler(Round));
      binaryFunctionHandlers.Add("Truncate", new EdmFunctionGenerator.FunctionHandler(Truncate));
      binaryFunctionHandlers.Add("BitwiseAnd", new EdmFunctionGenerator.FunctionHandler(BitwiseAnd));
      binaryFunctionHandlers.Add("BitwiseOr", new EdmFunctionGenerator.FunctionHandler(BitwiseOr));
      binaryFunctionHandlers.Add("BitwiseXor", new EdmFunctionGenerator.FunctionHandler(BitwiseXor));
      binaryFunctionHandlers.Add("BitwiseNot", new EdmFunctionGenerator.FunctionHandler(BitwiseNot));
      binaryFunctionHandlers.Add("NewGuid", new EdmFunctionGenerator.FunctionHandler(NewGuid));
      // The Condition variants emit bare predicates instead of 0/1 values. They are registered
      // beside the value forms, so the base can pick either one by name.
      binaryFunctionHandlers.Add("ContainsCondition", new EdmFunctionGenerator.FunctionHandler(ContainsCondition));
      binaryFunctionHandlers.Add("StartsWithCondition", new EdmFunctionGenerator.FunctionHandler(StartsWithCondition));
      binaryFunctionHandlers.Add("EndsWithCondition", new EdmFunctionGenerator.FunctionHandler(EndsWithCondition));
    }

    /// <summary>
    /// Returns the shared static instance, not a copy, so any change made through it affects every
    /// translator.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override Dictionary<string, string> GetSimpleFunctionNames()
    {
      return simpleFunctionNames;
    }

    /// <summary>
    /// Returns the shared handler table that the static constructor filled.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override Dictionary<string, EdmFunctionGenerator.FunctionHandler> GetBinaryFunctionHandlers()
    {
      return binaryFunctionHandlers;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override Dictionary<string, EdmFunctionGenerator.FunctionHandler> GetEdmFunctionHandlers()
    {
      return edmFunctionHandlers;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override Dictionary<string, string> GetFunctionAliases()
    {
      return functionAliases;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override List<string> GetUnsupportedFunctions()
    {
      return unsupportedFunctions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override List<string> GetReservedNames()
    {
      return reservedNames;
    }

    /// <summary>
    /// Emits arg0, then the concatenation operator from the operator format, then arg1. It handles
    /// exactly two operands and adds no parentheses of its own.
    /// </summary>
    private static IRelationalCommandBuilder Concat(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      return builder;
    }

    /// <summary>
    /// Emits SUBSTR(s, start, MIN(LENGTH(s) - start + 1, len)), where s is arg0, start is arg1 and
    /// len is arg2. The length is capped at what remains of the string. For example, with a
    /// 10-character s, start 8 and len 5, MIN(10 - 8 + 1 = 3, 5) gives SUBSTR(s, 8, 3).
    /// </summary>
    private static IRelationalCommandBuilder Substring(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("SUBSTR(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      // The first and second arguments are emitted twice here, so their SQL, including any
      // parameters, appears more than once in the command.
      builder.Append("MIN(LENGTH(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMinus());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetPlus());
      builder.Append("1");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
      builder.Append("))");
      return builder;
    }

    /// <summary>
    /// Emits LEFT(s, MIN(LENGTH(s), n)), so n is capped at the string length. For 'abc' with n = 5,
    /// it becomes LEFT('abc', 3).
    /// </summary>
    private static IRelationalCommandBuilder Left(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("LEFT(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      // This is a second copy of arg0 inside LENGTH. The cap depends on the same expression being
      // evaluated again.
      builder.Append("MIN(LENGTH(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append("))");
      return builder;
    }

    /// <summary>
    /// Mirrors Left and emits RIGHT(s, MIN(LENGTH(s), n)). For 'abc' with n = 2, it yields
    /// RIGHT('abc', 2).
    /// </summary>
    private static IRelationalCommandBuilder Right(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("RIGHT(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("MIN(LENGTH(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append("))");
      return builder;
    }

    /// <summary>
    /// Emits STRIP(s, BOTH), so blanks are removed from both ends of arg0.
    /// </summary>
    private static IRelationalCommandBuilder Trim(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("STRIP(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("BOTH)");
      return builder;
    }

    /// <summary>
    /// Wraps LOCATE in a simple CASE. A position of 1 means arg0 begins with arg1 and gives 1; any
    /// other position, including 0 for no match, gives 0.
    /// </summary>
    private static IRelationalCommandBuilder StartsWith(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CASE ");
      AppendStartsWithLocate(builder, generator, function);
      builder.Append(" WHEN 1 THEN 1 ELSE 0 END");
      return builder;
    }

    private static IRelationalCommandBuilder StartsWithCondition(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      // The condition form gives a bare predicate for WHERE clauses and compares the LOCATE result
      // with 1. The value form above wraps it in CASE instead.
      AppendStartsWithLocate(builder, generator, function);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetEqual());
      builder.Append("1");
      return builder;
    }

    /// <summary>
    /// Shared by StartsWith and StartsWithCondition, so both forms locate the prefix the same way.
    /// </summary>
    private static void AppendStartsWithLocate(IRelationalCommandBuilder builder, RelationalSqlGenerator generator, FunctionExpression function)
    {
      builder.Append("LOCATE(");
      // LOCATE takes the search string first and the source second, so arg1 (the prefix) comes
      // before arg0 (the string being tested). For example, LOCATE('ab', 'abc') is 1.
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
    }

    /// <summary>
    /// A LOCATE result of 0 means no match and gives 0; any positive position gives 1. This value
    /// form can be used where a number is expected, not only in WHERE.
    /// </summary>
    private static IRelationalCommandBuilder Contains(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CASE ");
      AppendContainsLocate(builder, generator, function);
      builder.Append(" WHEN 0 THEN 0 ELSE 1 END");
      return builder;
    }

    /// <summary>
    /// Emits LOCATE(...) &gt; 0 as a predicate with no CASE, for use directly as a condition.
    /// </summary>
    private static IRelationalCommandBuilder ContainsCondition(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      AppendContainsLocate(builder, generator, function);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetGreater());
      builder.Append("0");
      return builder;
    }

    /// <summary>
    /// This has the same argument order as the StartsWith helper, with the needle arg1 before the
    /// haystack arg0. It is kept separate so the two predicates can be changed independently.
    /// </summary>
    private static void AppendContainsLocate(IRelationalCommandBuilder builder, RelationalSqlGenerator generator, FunctionExpression function)
    {
      builder.Append("LOCATE(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
    }

    /// <summary>
    /// Wraps the suffix comparison in a searched CASE to turn the predicate into 1 or 0.
    /// </summary>
    private static IRelationalCommandBuilder EndsWith(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CASE WHEN ");
      AppendEndsWithComparison(builder, generator, function);
      builder.Append(" THEN 1 ELSE 0 END");
      return builder;
    }

    /// <summary>
    /// Returns the comparison on its own, so the caller gets a predicate with no CASE.
    /// </summary>
    private static IRelationalCommandBuilder EndsWithCondition(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      AppendEndsWithComparison(builder, generator, function);
      return builder;
    }

    /// <summary>
    /// Emits RIGHT(s, MIN(LENGTH(s), LENGTH(t))) = t, with s = arg0 and t = arg1. For 'hello' and
    /// 'lo', it compares 'lo' = 'lo'. When t is longer, as with 'lo' and 'hello', MIN gives 2 and
    /// 'lo' = 'hello' is false.
    /// </summary>
    private static void AppendEndsWithComparison(IRelationalCommandBuilder builder, RelationalSqlGenerator generator, FunctionExpression function)
    {
      builder.Append("RIGHT(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("MIN(LENGTH(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("LENGTH(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")))");
      // arg1 is visited a second time here as the right side of the equality. Its SQL is therefore
      // written twice in the command.
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetEqual());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
    }

    /// <summary>
    /// Delegates to the base helper and does not build any text itself.
    /// </summary>
    private static IRelationalCommandBuilder Length(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// Uses DB2's CURRENT TIMESTAMP special register, which is the server's local time.
    /// </summary>
    private static IRelationalCommandBuilder CurrentDateTime(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CURRENT TIMESTAMP");
      return builder;
    }

    /// <summary>
    /// Subtracting the CURRENT TIMEZONE duration from local time shifts it to UTC. The parentheses
    /// keep the whole subtraction as one operand wherever it is placed.
    /// </summary>
    private static IRelationalCommandBuilder CurrentUtcDateTime(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("(CURRENT TIMESTAMP");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMinus());
      builder.Append("CURRENT TIMEZONE)");
      return builder;
    }

    /// <summary>
    /// Throws before writing anything when the version info reports no offset support. The builder
    /// is only fetched after that check passes.
    /// </summary>
    private static IRelationalCommandBuilder CurrentDateTimeOffset(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // The cast throws InvalidCastException if the generator's storage is not a Db2VersionInfo.
      if (!((Db2VersionInfo)generator.GetStorage).SupportsOffset)
        throw CreateNotSupportedException(function);
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CURRENT TIMESTAMP WITH TIME ZONE");
      return builder;
    }

    /// <summary>
    /// Computes the offset in minutes. The same value is rebuilt with a zero offset and the two are
    /// subtracted. Like CurrentDateTimeOffset, it throws first when offsets are not supported.
    /// </summary>
    private static IRelationalCommandBuilder GetTotalOffsetMinutes(RelationalSqlGenerator generator, FunctionExpression function)
    {
      if (!((Db2VersionInfo)generator.GetStorage).SupportsOffset)
        throw CreateNotSupportedException(function);
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      // In DB2's TIMESTAMPDIFF, interval code 4 selects minutes. The CHAR(...) below turns the
      // timestamp duration into the string form that TIMESTAMPDIFF takes as its second argument.
      builder.Append("TIMESTAMPDIFF(4");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("CHAR(TIMESTAMP_TZ(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMinus());
      // TIMESTAMP drops the zone from arg0 and TIMESTAMP_TZ(..., '-00:00') attaches a zero offset.
      // Subtracting that from the original leaves only the offset, and arg0 is emitted twice.
      builder.Append("TIMESTAMP_TZ(TIMESTAMP(TIMESTAMP_TZ(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append("))");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("'-00:00')))");
      return builder;
    }

    /// <summary>
    /// Shared by Year, Month and Day, and passes straight through to the base helper.
    /// </summary>
    private static IRelationalCommandBuilder DatePart(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// Shared by Hour, Minute and Second, and passes straight through to the base helper.
    /// </summary>
    private static IRelationalCommandBuilder TimePart(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// MICROSECOND is widened to DEC(31,6), combined with 1000, truncated to 0 places and converted
    /// to INT, so the result is a whole number.
    /// </summary>
    private static IRelationalCommandBuilder Millisecond(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // For example, a MICROSECOND result of 123456 becomes 123456.000000, then 123.456 after the
      // division, then 123 after TRUNCATE to 0 places, and finally INT 123.
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("INT(TRUNCATE(DEC(MICROSECOND(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("31");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("6)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetDivide());
      builder.Append("1000");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("0))");
      return builder;
    }

    /// <summary>
    /// Delegates to the base helper under the DB2 name TRUNC_TIMESTAMP, which drops the time
    /// portion.
    /// </summary>
    private static IRelationalCommandBuilder TruncateTime(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendFunction(generator, function, "TRUNC_TIMESTAMP");
    }

    /// <summary>
    /// Builds a 'year-MM-DD HH:MM:seconds' string from arguments 0 to 5 and passes it to TIMESTAMP.
    /// The seconds part, which may be fractional, is formatted differently depending on the dialect
    /// and version.
    /// </summary>
    private static IRelationalCommandBuilder CreateDateTime(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // This is read once up front because the seconds branch below depends on its Dialect and
      // Version.
      Db2VersionInfo version = (Db2VersionInfo) generator.GetStorage;
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      // CHAR of a number can leave trailing blanks, and RTRIM removes them so the year joins the
      // '-' directly.
      builder.Append("TIMESTAMP(RTRIM(CHAR(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append("))");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("'-'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // DIGITS writes a fixed-width, zero-padded digit string, and RIGHT keeps the last two
      // digits. For example, month 3 becomes '03'.
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("'-'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("' '");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[3], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[4], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // STRIP removes any leading or trailing blanks that the formatting below may produce before
      // the seconds are concatenated.
      builder.Append("STRIP(");
      // Large dialect on major version 10 or later uses VARCHAR_FORMAT. Earlier Large versions go
      // through DEC with 8 digits and 6 decimal places, which leaves room for two whole-second
      // digits.
      if (version.Dialect == ColumnSizeKind.Large)
      {
        if (version.Version.Major >= 10)
        {
          builder.Append("VARCHAR_FORMAT(");
          EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("'00.000000')");
        }
        else
        {
          builder.Append("CHAR(DEC(ROUND(");
          EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("6)");
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("8");
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("6))");
        }
      }
      else if (version.Dialect == ColumnSizeKind.Small && (version.Version.Major > 9 || version.Version.Major == 9 && version.Version.Minor > 5))
      {
        builder.Append("VARCHAR_FORMAT(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("'00.000000')");
      }
      else
      {
        // Builds the seconds by hand. The whole part is CAST AS INT and padded to two digits. The
        // fraction is the last six digits of DIGITS(DEC(x, 31, 6)), because DIGITS drops the
        // decimal point. For 7.25, this gives '07' || '.' || '250000'.
        builder.Append("RIGHT(DIGITS(CAST(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
        builder.Append(" AS INT))");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("2)");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
        builder.Append("'.'");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
        // The seconds argument is visited again here, so its SQL appears twice in this branch.
        builder.Append("RIGHT(DIGITS(DEC(ROUND(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6)");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("31");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6))");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6)");
      }
      // These two parentheses close STRIP and the outer TIMESTAMP. Each branch above leaves its
      // own parentheses balanced.
      builder.Append("))");
      return builder;
    }

    /// <summary>
    /// Works like CreateDateTime, with arg6 as an offset in minutes passed to TIMESTAMP_TZ. It
    /// always formats the seconds with VARCHAR_FORMAT, with no dialect branching, and throws first
    /// when offsets are not supported.
    /// </summary>
    private static IRelationalCommandBuilder CreateDateTimeOffset(RelationalSqlGenerator generator, FunctionExpression function)
    {
      if (!((Db2VersionInfo)generator.GetStorage).SupportsOffset)
        throw CreateNotSupportedException(function);
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      // TIMESTAMP_TZ takes two arguments here: the timestamp built from the date and time parts,
      // and a '+HH:MM' or '-HH:MM' offset string built at the end.
      builder.Append("TIMESTAMP_TZ(TIMESTAMP(RTRIM(CHAR(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append("))");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("'-'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("'-'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("' '");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[3], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[4], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // Only the VARCHAR_FORMAT path is used here. This handler is reached only when
      // SupportsOffset is true, and it does not consult Dialect.
      builder.Append("STRIP(VARCHAR_FORMAT(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[5], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      // The three parentheses close VARCHAR_FORMAT, STRIP and TIMESTAMP. The comma then starts the
      // offset argument of TIMESTAMP_TZ, and its sign is chosen separately because DIGITS drops
      // the sign.
      builder.Append("'00.000000'))), CASE WHEN ");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[6], generator, builder);
      builder.Append(" < 0 THEN '-' ELSE '+' END");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // The hours of the offset come from integer division by 60. For an offset of -330, -330 / 60
      // gives -5, DIGITS drops the sign and RIGHT keeps '05'.
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[6], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetDivide());
      builder.Append("60)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // The minutes come from MOD. In the same example, MOD(-330, 60) gives -30 and then '30', so
      // the offset string is '-05:30'. An offset of 120 gives '+02:00'.
      builder.Append("RIGHT(DIGITS(MOD(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[6], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("60))");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2))");
      return builder;
    }

    /// <summary>
    /// Builds an 'HH:MM:seconds' string from arguments 0 to 2. The seconds are formatted with the
    /// same dialect and version rules as CreateDateTime.
    /// </summary>
    private static IRelationalCommandBuilder CreateTime(RelationalSqlGenerator generator, FunctionExpression function)
    {
      Db2VersionInfo version = (Db2VersionInfo)generator.GetStorage;
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      // A fixed date prefix makes the string a full timestamp that TIMESTAMP can parse, and TIME
      // then keeps only the time portion.
      builder.Append("TIME(TIMESTAMP('0001-01-01 '");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("RIGHT(DIGITS(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      builder.Append("2)");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      builder.Append("':'");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
      // This branch matches CreateDateTime, with the seconds now in arg2. Any change to the
      // seconds formatting has to be made in both methods.
      builder.Append("STRIP(");
      if (version.Dialect == ColumnSizeKind.Large)
      {
        if (version.Version.Major >= 10)
        {
          builder.Append("VARCHAR_FORMAT(");
          EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("'00.000000')");
        }
        else
        {
          builder.Append("CHAR(DEC(ROUND(");
          EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("6)");
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("8");
          builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
          builder.Append("6))");
        }
      }
      else if (version.Dialect == ColumnSizeKind.Small && (version.Version.Major > 9 || version.Version.Major == 9 && version.Version.Minor > 5))
      {
        builder.Append("VARCHAR_FORMAT(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("'00.000000')");
      }
      else
      {
        builder.Append("RIGHT(DIGITS(CAST(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
        builder.Append(" AS INT))");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("2)");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
        builder.Append("'.'");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
        builder.Append("RIGHT(DIGITS(DEC(ROUND(");
        EdmFunctionGenerator.VisitExpression(function.Expressions()[2], generator, builder);
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6)");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("31");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6))");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
        builder.Append("6)");
      }
      // The three parentheses close STRIP, TIMESTAMP and TIME, in that order.
      builder.Append(")))");
      return builder;
    }

    /// <summary>
    /// Passes straight through to the base helper.
    /// </summary>
    private static IRelationalCommandBuilder DayOfYear(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// Emits a DB2 labeled duration such as (d + n YEARS). The unit is given in singular form and
    /// an S is appended. For example, AddMonths(d, 2) becomes (d + 2 MONTHS).
    /// </summary>
    private static IRelationalCommandBuilder AddInterval(RelationalSqlGenerator generator, FunctionExpression function, string unit)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetPlus());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      // The space and unit follow the arg1 SQL directly, so arg1 must render as an operand that a
      // duration keyword can follow.
      builder.Append(" ");
      builder.Append(unit);
      builder.Append("S)");
      return builder;
    }

    private static IRelationalCommandBuilder AddYears(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // Each AddX wrapper only picks the singular unit name for AddInterval.
      return AddInterval(generator, function, "YEAR");
    }

    private static IRelationalCommandBuilder AddMonths(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return AddInterval(generator, function, "MONTH");
    }

    private static IRelationalCommandBuilder AddDays(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return AddInterval(generator, function, "DAY");
    }

    private static IRelationalCommandBuilder AddHours(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return AddInterval(generator, function, "HOUR");
    }

    private static IRelationalCommandBuilder AddMinutes(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return AddInterval(generator, function, "MINUTE");
    }

    private static IRelationalCommandBuilder AddSeconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return AddInterval(generator, function, "SECOND");
    }

    /// <summary>
    /// There is no millisecond duration in this translation, so the amount is multiplied by 1000
    /// and added as MICROSECONDS. For example, 3 ms becomes (3 * 1000) MICROSECONDS.
    /// </summary>
    private static IRelationalCommandBuilder AddMilliseconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetPlus());
      builder.Append("(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMultiply());
      builder.Append("1000) MICROSECONDS");
      return builder;
    }

    /// <summary>
    /// Adds arg1 directly as a MICROSECONDS labeled duration, with no scaling.
    /// </summary>
    private static IRelationalCommandBuilder AddMicroseconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetPlus());
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(" MICROSECONDS");
      return builder;
    }

    /// <summary>
    /// Emits TIMESTAMPDIFF(code, CHAR(TIMESTAMP(arg1) - TIMESTAMP(arg0))). The second argument
    /// minus the first means Diff(a, b) is positive when b is later. TIMESTAMP() converts both
    /// arguments before they are subtracted.
    /// </summary>
    private static IRelationalCommandBuilder TimestampDiff(RelationalSqlGenerator generator, FunctionExpression function, string interval)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("TIMESTAMPDIFF(");
      builder.Append(interval);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      // CHAR turns the timestamp duration from the subtraction into the string form that
      // TIMESTAMPDIFF expects.
      builder.Append("CHAR(TIMESTAMP(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMinus());
      builder.Append("TIMESTAMP(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")))");
      return builder;
    }

    /// <summary>
    /// In DB2's TIMESTAMPDIFF, code 256 selects years. The other Diff wrappers pass 64 for months,
    /// 8 for hours, 4 for minutes, 2 for seconds and 1 for microseconds.
    /// </summary>
    private static IRelationalCommandBuilder DiffYears(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return TimestampDiff(generator, function, "256");
    }

    private static IRelationalCommandBuilder DiffMonths(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return TimestampDiff(generator, function, "64");
    }

    /// <summary>
    /// Uses DAYS(arg1) - DAYS(arg0) rather than TIMESTAMPDIFF, so it counts calendar-day
    /// boundaries. 23:00 one day and 01:00 the next differ by 1, although they are two hours apart.
    /// </summary>
    private static IRelationalCommandBuilder DiffDays(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("(DAYS(TIMESTAMP(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append("))");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMinus());
      builder.Append("DAYS(TIMESTAMP(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(")))");
      return builder;
    }

    private static IRelationalCommandBuilder DiffHours(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return TimestampDiff(generator, function, "8");
    }

    private static IRelationalCommandBuilder DiffMinutes(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return TimestampDiff(generator, function, "4");
    }

    private static IRelationalCommandBuilder DiffSeconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return TimestampDiff(generator, function, "2");
    }

    private static IRelationalCommandBuilder DiffMilliseconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // Takes the microsecond difference and divides it by 1000. Integer division truncates, so
      // 2500 microseconds gives 2.
      IRelationalCommandBuilder builder = TimestampDiff(generator, function, "1");
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetDivide());
      builder.Append("1000");
      return builder;
    }

    private static IRelationalCommandBuilder DiffMicroseconds(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // Code 1 selects microseconds and the result is used unscaled.
      return TimestampDiff(generator, function, "1");
    }

    private static IRelationalCommandBuilder Ceiling(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// Accepts one or two arguments. With one argument it writes ROUND(x, 0), rounding to a whole
    /// number. With two arguments it writes ROUND(x, digits).
    /// </summary>
    private static IRelationalCommandBuilder Round(RelationalSqlGenerator generator, FunctionExpression function)
    {
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("ROUND(");
      EdmFunctionGenerator.VisitExpression(function.Expressions()[0], generator, builder);
      builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
      // Any count other than 1 takes the second argument, so a call with a single argument must
      // not reach the else branch.
      if (function.Expressions().Count == 1)
        builder.Append("0");
      else
        EdmFunctionGenerator.VisitExpression(function.Expressions()[1], generator, builder);
      builder.Append(")");
      return builder;
    }

    private static IRelationalCommandBuilder Truncate(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendUpperCaseFunction(generator, function);
    }

    /// <summary>
    /// Each bitwise method delegates to the base helper with the matching DB2 function name:
    /// BITAND, BITOR, BITXOR or BITNOT.
    /// </summary>
    private static IRelationalCommandBuilder BitwiseAnd(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendFunction(generator, function, "BITAND");
    }

    private static IRelationalCommandBuilder BitwiseOr(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendFunction(generator, function, "BITOR");
    }

    private static IRelationalCommandBuilder BitwiseXor(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendFunction(generator, function, "BITXOR");
    }

    private static IRelationalCommandBuilder BitwiseNot(RelationalSqlGenerator generator, FunctionExpression function)
    {
      return EdmFunctionGenerator.AppendFunction(generator, function, "BITNOT");
    }

    /// <summary>
    /// Builds a value from GENERATE_UNIQUE()'s 13 bytes plus three more bytes, each made from RAND()
    /// and 255 through CHR, then casts the result to a 16-byte type.
    /// </summary>
    private static IRelationalCommandBuilder NewGuid(RelationalSqlGenerator generator, FunctionExpression function)
    {
      // The version info chooses the cast target below.
      Db2VersionInfo version = (Db2VersionInfo) generator.GetStorage;
      IRelationalCommandBuilder builder = EdmFunctionGenerator.GetCommandBuilder(generator);
      builder.Append("CAST(GENERATE_UNIQUE()");
      for (int index = 1; index <= 3; ++index)
      {
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetConcat());
        builder.Append("CHR(CAST(RAND()");
        builder.Append(ProviderRegistry.GetSqlOperatorFormat().GetMultiply());
        builder.Append("255 AS SMALLINT))");
      }
      builder.Append(" AS ");
      // When SupportsIdentity is true the result is cast to BINARY(16). Otherwise it is cast to
      // CHAR(16) FOR BIT DATA.
      if (version.SupportsIdentity)
        builder.Append("BINARY(16)");
      else
        builder.Append("CHAR(16) FOR BIT DATA");
      builder.Append(")");
      return builder;
    }

    /// <summary>
    /// Creates the exception without throwing it, and the offset handlers throw the result. Only
    /// two message shapes exist: one for RoutineExpression calls, and a generic one that uses the
    /// function's alias.
    /// </summary>
    private static NotSupportedException CreateNotSupportedException(FunctionExpression function)
    {
      // A RoutineExpression gets the canonical-function message. Any other FunctionExpression
      // falls through to the generic message below.
      if (function is RoutineExpression routine)
        return new NotSupportedException(string.Format("The EDM canonical function '{0}' is not supported by the connected server.", (object) routine.GetIsNullable()));
      return new NotSupportedException(string.Format("The function '{0}' is not supported.", (object) function.Alias()));
    }
  }
}
