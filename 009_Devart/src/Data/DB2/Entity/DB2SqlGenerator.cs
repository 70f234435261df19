/*
 * Translates query expression trees into DB2 SQL text by overriding hooks of EntitySqlGenerator,
 * whose visit calls these methods for individual node kinds and collects the returned fragments.
 * Several overrides read the server kind and major version from GetConnection and throw
 * NotSupportedException before emitting SQL that server cannot run. Skip and limit translation
 * build nested SELECT statements, pushing onto Selects and opening a Vars compound scope that must
 * be popped in reverse order before the outer statement is built. Casts, parameter names and
 * literal collections are written in DB2 syntax, and a lazily created shared instance is bound to
 * the default LUW server version.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{

  internal class Db2SqlGenerator : EntitySqlGenerator
  {

    /// <summary>
    /// Held only for callers through GetParameters and SetParameters; no method of this class reads
    /// it while generating SQL.
    /// </summary>
    private List<QueryParameter> _Parameters;
    /// <summary>
    /// Created on the first GetInstance call and then reused for every later call.
    /// </summary>
    private static Db2SqlGenerator sharedGenerator;

    /// <summary>
    /// The server version handed to the base is what GetConnection later casts back to
    /// Db2ServerVersion for the version checks below.
    /// </summary>
    public Db2SqlGenerator(Db2ServerVersion serverVersion)
      : base(serverVersion)
    {
    }

    internal static Db2SqlGenerator GetInstance()
    {
      if (sharedGenerator == null)
        sharedGenerator = new Db2SqlGenerator(Db2ServerVersions.Default.GetVersion("DB2 for LUW"));
      return sharedGenerator;
    }

    protected override SqlSelectStatement TranslateQuery(BatchIneligibleCommand expression, out List<FunctionParameter2> aliases)
    {
      return base.TranslateQuery(expression, out aliases);
    }

    /// <summary>
    /// Requires exactly count arguments, otherwise throws; renders them in parentheses joined by
    /// the configured ListSeparator, so two items a and b become "(a&lt;separator&gt;b)".
    /// </summary>
    private void ProcessFunctionWithArgs(EntitySqlGenerator sqlgen, FunctionExpression funcExpr, SqlBuilder resultBuilder, int count)
    {
      if (count != funcExpr.Items.Count)
        throw new NotSupportedException(string.Format("Unsupported argument count for function '{0}'.", funcExpr.Title));

      resultBuilder.Append("(");
      resultBuilder.Append(funcExpr.Items[0].Accept<SqlFragment>(sqlgen));
      for (int i = 1; i < funcExpr.Items.Count; i++)
      {
        resultBuilder.Append(ProviderServices.Configuration.ListSeparator);
        resultBuilder.Append(funcExpr.Items[i].Accept<SqlFragment>(sqlgen));
      }
      resultBuilder.Append(")");
    }

    public override SqlFragment WriteParameter(QueryParameter expression)
    {
      SqlBuilder result = CreateBuilder();
      string paramName = expression.ParameterName;
      result.Append("@" + paramName);
      return result;
    }

    /// <summary>
    /// A symbol that is already the first FROM entry is not appended again, which keeps it from
    /// appearing twice in the FROM text; each added symbol is also recorded by name in _FromVars.
    /// </summary>
    protected override void AppendFromItem(SqlSelectStatement selectStatement, string varName, QueryNode fromSymbol, bool declarePrefix)
    {
      if ((selectStatement.FromSymbols.Count == 0) || !object.ReferenceEquals(fromSymbol, selectStatement.FromSymbols[0]))
      {
        selectStatement.FromSymbols.Add(fromSymbol);
        selectStatement.From.Append(" ");
        selectStatement.From.Append(fromSymbol);
        _FromVars[fromSymbol.Name] = 0;
      }
      if (declarePrefix)
        Vars.DeclarePrefix(varName, fromSymbol);
    }

    /// <summary>
    /// A single Scan item reuses the select statement of its target; any other list becomes one
    /// SELECT per item from SYSIBM.SYSDUMMY1 joined with UNION ALL, so three items give three
    /// SELECTs and two UNION ALL separators.
    /// </summary>
    protected override SqlFragment TranslateCollection(SetClauseList results)
    {
      if ((results.Items.Count == 1) && (results.Items[0].Expression.ExpressionKind == ExpressionKind2.Scan))
      {
        NullExpression scanexp = results.Items[0].Expression as NullExpression;
        SqlSelectStatement s = DbExpressionToSelectStatement(scanexp.Target);
        // A target that did not translate to a plain scan select is wrapped in a new select
        // aliased "element" so callers always receive a statement they can select from.
        if (!IsSelectStatement(s, ExpressionKind2.Scan))
        {
          QueryNode c;
          s = CreateSelectStatement(s, "element", scanexp.Target, out c);
          AppendFromItem(s, "element", c, false);
        }
        return s;
      }
      SqlBuilder result = CreateBuilder();
      if (results.Items.Count == 0)
        throw new NotSupportedException("Unexpected empty collection.");
      // Empty for the first item so UNION ALL is written only between items, never before the
      // first.
      string prefix = "";
      foreach (ExpressionBinding exps in results.Items)
      {
        result.Append(prefix);
        result.Append(" SELECT ");
        result.Append(exps.Expression.Accept<SqlFragment>(this));
        // Typed expressions get the column alias X.
        if (exps.Expression is TypedExpression)
          result.Append(" AS X");
        result.Append(" FROM SYSIBM.SYSDUMMY1");

        prefix = " UNION ALL ";
      }
      return result;
    }

    /// <summary>
    /// Never produces SQL: apply kinds throw NotSupportedException, and any other kind throws
    /// ArgumentException.
    /// </summary>
    public override SqlFragment TranslateApply(BinaryExpression2 expression)
    {
      string applyOp;
      if (expression.ExpressionKind == ExpressionKind2.OuterApply)
        applyOp = "OUTER APPLY";
      else if (expression.ExpressionKind == ExpressionKind2.CrossApply)
        applyOp = "CROSS APPLY";
      else
        throw new ArgumentException();

      throw new NotSupportedException(string.Format("{0} is not supported by DB2.", applyOp));
    }

    /// <summary>
    /// Modulo becomes the DB2 function form, so a % b is written MOD(a&lt;separator&gt;b); other
    /// kinds fall back to the base translation.
    /// </summary>
    public override SqlFragment TranslateModulo(FunctionExpression2 expression)
    {
      if (expression.ExpressionKind == ExpressionKind2.Modulo)
      {
        SqlBuilder result = CreateBuilder();
        result.Append("MOD(");
        result.Append(expression.Arguments[0].Accept<SqlFragment>(this));
        result.Append(ProviderServices.Configuration.ListSeparator);
        result.Append(expression.Arguments[1].Accept<SqlFragment>(this));
        result.Append(")");
        return result;
      }
      return base.TranslateModulo(expression);
    }

    protected override SqlBuilder TranslateOperator(string op, DbExpression left, DbExpression right)
    {
      return base.TranslateOperator(op, left, right);
    }

    public override SqlFragment TranslateLimit(ConditionalExpression2 expression)
    {
      // Rejected for Db2IdentityKind.c below major version 9 and Db2IdentityKind.b below 6; other
      // kinds and versions continue.
      if ((GetConnection().GetServerType() == Db2IdentityKind.c && GetConnection().Version.Major < 9) ||
        (GetConnection().GetServerType() == Db2IdentityKind.b && GetConnection().Version.Major < 6))
      {
        throw new NotSupportedException("Limit/Top/Take expressions are not supported by the connected DB2 server.");
      }
      // The cast holds because CreateSelectBuilder in this class creates DB2SqlSelectStatement
      // instances.
      DB2SqlSelectStatement sqlSelectStatement = (DB2SqlSelectStatement)VisitExpressionEnsureSqlStatement(expression.Condition, false);

      // A statement that already has ORDER BY or a nested limit is wrapped in a new select aliased
      // "top", so the row count applies to the already ordered result instead of replacing its
      // clauses.
      if (!sqlSelectStatement.OrderBy.IsEmpty || sqlSelectStatement.IsNestedLimit)
      {
        QueryNode topBuilder;
        DB2SqlSelectStatement newsqlSelectStatement = (DB2SqlSelectStatement)CreateSelectStatement(sqlSelectStatement, "top", expression.Condition, out topBuilder);
        AppendFromItem(newsqlSelectStatement, "top", topBuilder, false);
        sqlSelectStatement = newsqlSelectStatement;
      }

      SqlFragment topCount = VisitExpressionEnsureIntegerResult(expression.Consequent);
      sqlSelectStatement.Top.SetCount(topCount);
      // IsNegated controls the WITH TIES flag of the top clause.
      sqlSelectStatement.Top.SetWithTies(expression.IsNegated);
      return sqlSelectStatement;
    }

    /// <summary>
    /// Builds an inner select that adds a numbered column named row_number and an outer select that
    /// keeps rows whose number exceeds the skip count; with row_number() starting at 1, skipping 10
    /// keeps rows 11 onward.
    /// </summary>
    public override SqlFragment TranslateSkip(CaseExpression2 expression)
    {
      // Same server kind and version gate as TranslateLimit.
      if ((GetConnection().GetServerType() == Db2IdentityKind.c && GetConnection().Version.Major < 9) ||
        (GetConnection().GetServerType() == Db2IdentityKind.b && GetConnection().Version.Major < 6))
      {
        throw new NotSupportedException("Skip expression is not supported by the connected DB2 server.");
      }

      QueryNode fromSymbol;
      SqlSelectStatement selectStatement = ProcessFromExpression(expression.Operand.Expression, expression.Operand.VariableName, expression.Operand.Expression, out fromSymbol);
      if (!IsSelectStatement(selectStatement, expression.ExpressionKind))
        selectStatement = CreateSelectStatement(selectStatement, expression.Operand.VariableName, expression.Operand.Expression, out fromSymbol);
      Selects.Push(selectStatement);
      Vars.BeginCompound();
      AddFromSymbol(selectStatement, expression.Operand.VariableName, fromSymbol);

      // Taken while the inner scope is still open, because the composite variable built below
      // needs these symbols after the scope is popped.
      List<QueryNode> fromSymbols = GetForeignKeyColumnList(selectStatement);

      // Without sort branches the generated column is ROWNUM; with branches it is row_number()
      // over the requested order, and that order is also copied to the inner ORDER BY.
      if (expression.Branches.Count == 0)
        selectStatement.Select.Append(", ROWNUM");
      else
      {
        selectStatement.Select.Append(", row_number()");
        selectStatement.Select.Append(" OVER (ORDER BY ");
        VisitSortOrder(selectStatement.Select, expression.Branches, true);
        JoinSymbol(selectStatement.OrderBy, expression.Branches);
        selectStatement.Select.Append(")");
      }
      selectStatement.Select.Append(" AS ");
      QueryNode symOrderBy = new QueryNode("row_number", (DbExpression)null);
      selectStatement.Select.Append(symOrderBy);
      // The inner scope and select are popped before the outer select is pushed, keeping Vars and
      // Selects balanced.
      Vars.Pop();
      Selects.Pop();

      SqlSelectStatement result = CreateSelectBuilder();
      result.From.Append("(");
      result.From.AppendLine();
      result.From.Append(selectStatement);
      result.From.AppendLine();
      result.From.Append(")");

      QueryNode oldVar = null;
      // When the inner query has exactly one composite source, the outer alias copies its nodes,
      // children and extra nodes and is marked distinct, so columns of the joined sources stay
      // addressable through the alias; otherwise a plain node is used.
      if (selectStatement.FromSymbols.Count == 1)
      {
        CompositeNode sp = selectStatement.FromSymbols[0] as CompositeNode;
        if (sp != null)
        {
          CompositeNode newvar = new CompositeNode(expression.Operand.VariableName, expression.Operand.Expression, sp.Nodes);
          newvar.SetDistinct(true);
          newvar.SetChildren(fromSymbols);
          newvar.SetExtraNodes(sp.ExtraNodes);
          oldVar = newvar;
        }
      }

      if (oldVar == null)
        oldVar = new QueryNode(expression.Operand.VariableName, expression.Operand.Expression);

      Selects.Push(result);
      Vars.BeginCompound();
      AddFromSymbol(result, expression.Operand.VariableName, oldVar);
      result.Where.Append(oldVar);
      result.Where.Append(".");
      result.Where.Append(symOrderBy);
      result.Where.Append(" > ");
      result.Where.Append(VisitExpressionEnsureIntegerResult(expression.ElseResult));

      // The sort order is applied again on the outer select so the rows left after skipping keep
      // the requested order.
      JoinSymbol(result.OrderBy, expression.Branches);
      Vars.Pop();
      Selects.Pop();
      return result;
    }

    /// <summary>
    /// Reuses the skip translation and adds an upper bound on ROWNUM to its WHERE clause, wrapping
    /// the take count in parentheses when NeedsParentheses reports it is needed.
    /// </summary>
    public override SqlFragment TranslateRowLimit(PairExpression expression)
    {
      SqlSelectStatement selectStatement = (SqlSelectStatement)TranslateSkip(expression.Scan);
      selectStatement.Where.Append(" AND ROWNUM <= ");
      bool parenthesize = NeedsParentheses(expression.Returning.Consequent);
      if (parenthesize)
        selectStatement.Where.Append("(");
      selectStatement.Where.Append(VisitExpressionEnsureIntegerResult(expression.Returning.Consequent));
      if (parenthesize)
        selectStatement.Where.Append(")");
      return selectStatement;
    }

    /// <summary>
    /// A String null whose Length is 26 is written as bare NULL; every other null goes through
    /// WriteCast and takes that method's type rules.
    /// </summary>
    public override SqlFragment TranslateNull(TableScanExpression expression)
    {
      SqlBuilder result = CreateBuilder();
      if ((expression.PrimitiveTypeKind == ObjectNameKind.String) && (expression.Length == 26))
        result.Append("NULL");
      else
        WriteCast(result, "NULL", expression);
      return result;
    }

    public override SqlFragment TranslateConvert(UnaryExpression expression)
    {
      SqlBuilder result = CreateBuilder();
      WriteCast(result, expression.Operand.Accept<SqlFragment>(this), expression);
      return result;
    }

    /// <summary>
    /// Blocked only for Db2IdentityKind.c below major version 9; all other servers use the base
    /// translation.
    /// </summary>
    public override SqlFragment TranslateIntersect(ConcatExpression expression)
    {
      if ((GetConnection().GetServerType() == Db2IdentityKind.c && GetConnection().Version.Major < 9))
        throw new NotSupportedException("INTERSECT is not supported by the connected DB2 database.");

      return base.TranslateIntersect(expression);
    }

    /// <summary>
    /// Same gate as TranslateIntersect.
    /// </summary>
    public override SqlFragment TranslateExcept(EqualsExpression expression)
    {
      if ((GetConnection().GetServerType() == Db2IdentityKind.c && GetConnection().Version.Major < 9))
        throw new NotSupportedException("EXCEPT is not supported by the connected DB2 database.");

      return base.TranslateExcept(expression);
    }

    /// <summary>
    /// Requires major version 10 or later for Db2IdentityKind.c; other servers go to the base
    /// translation.
    /// </summary>
    public override SqlFragment TranslateCrossJoin(ListExpression expression)
    {
      if ((GetConnection().GetServerType() == Db2IdentityKind.c && GetConnection().Version.Major < 10))
        throw new NotSupportedException("CROSS JOIN is not supported by the connected DB2 database.");

      return base.TranslateCrossJoin(expression);
    }

		/// <summary>
		/// Nibble, NibbleArray, EncodedDecimal, SigningCharEncodedDecimal and zero type codes are
		/// replaced by 13 on the parameter object itself before the base writes the type, so the
		/// change remains on that object after this call.
		/// </summary>
		protected override void WriteParameterType(SqlBuilder builder, ConditionalExpression parameter)
		{
			FunctionParameter2 entityType = parameter.Else as FunctionParameter2;
			if (entityType != null)
			{
				Db2TypeCode dbType = (Db2TypeCode)entityType.DatabaseSpecificType;
				if (dbType == Db2TypeCode.Nibble || dbType == Db2TypeCode.NibbleArray ||
					dbType == Db2TypeCode.EncodedDecimal || dbType == Db2TypeCode.SigningCharEncodedDecimal ||
					(int)dbType == 0)
				{
					entityType.DatabaseSpecificType = 13;
				}

			}
			base.WriteParameterType(builder, parameter);
		}

		internal List<QueryParameter> GetParameters()
    {
      return _Parameters;
    }

    internal void SetParameters(List<QueryParameter> value)
    {
      _Parameters = value;
    }

    /// <summary>
    /// TranslateLimit casts statements to DB2SqlSelectStatement, which depends on this override.
    /// </summary>
    protected override SqlSelectStatement CreateSelectBuilder()
    {
      return new DB2SqlSelectStatement(this);
    }

    #region Specific operators

    /// <summary>
    /// Binary and String arguments are written without CAST; other supported kinds become
    /// CAST(argument AS TYPE), so Int32 gives CAST(x AS INTEGER), and kinds not listed throw
    /// NotSupportedException.
    /// </summary>
    protected override void WriteCast(SqlBuilder result, object argument, FunctionParameter2 expression)
    {
      string typename = null;
      switch (expression.PrimitiveTypeKind)
      {
        case ObjectNameKind.Binary:
          VisitCastArgument(result, argument);
          return;
        case ObjectNameKind.String:
          VisitCastArgument(result, argument);
          return;
        case ObjectNameKind.Time:
          typename = "time";
          break;
        case ObjectNameKind.DateTime:
          typename = "timestamp";
          break;
        case ObjectNameKind.DateTimeOffset:
          // Throws when the connection reports no DateTimeOffset support, before anything is
          // appended to result.
          if (!GetConnection().SupportsDateTimeOffset)
            throw new NotSupportedException("DateTimeOffset is not supported by the connected DB2 server.");
          typename = "timestamp with time zone";
          break;
        case ObjectNameKind.Single:
          typename = "real";
          break;
        case ObjectNameKind.Double:
          typename = "float";
          break;
        case ObjectNameKind.Decimal:
          typename = "decfloat";
          break;
        // Byte, Int16 and SByte all map to SMALLINT, as does Boolean below.
        case ObjectNameKind.Byte:
        case ObjectNameKind.Int16:
        case ObjectNameKind.SByte:
          typename = "smallint";
          break;
        case ObjectNameKind.Int32:
          typename = "integer";
          break;
        case ObjectNameKind.Int64:
          typename = "bigint";
          break;
        case ObjectNameKind.Boolean:
          typename = "smallint";
          break;
        case ObjectNameKind.Guid:
          // The Guid target type is BINARY(16) when the connection supports binary, otherwise
          // CHAR(16) FOR BIT DATA.
          if (GetConnection().SupportsBinary)
            typename = "BINARY(16)";
          else
            typename = "CHAR(16) FOR BIT DATA";
          break;
        default:
          throw new NotSupportedException(string.Format("Casting to '{0}' is not supported.", expression.PrimitiveTypeKind));
      }
      result.Append("CAST(");
      VisitCastArgument(result, argument);
      result.Append(" AS ");
      // Invariant upper-casing turns "timestamp with time zone" into TIMESTAMP WITH TIME ZONE
      // regardless of the current culture.
      result.Append(typename.ToUpperInvariant());
      result.Append(")");
    }
    #endregion

    /// <summary>
    /// The function translator receives this generator so it can visit argument expressions through
    /// it.
    /// </summary>
    protected override FunctionTranslator CreateCommandBuilder()
    {
      return new DB2SqlGeneratorUtils(this);
    }

    /// <summary>
    /// The formatter is built from the current server version, so its output can depend on which
    /// server is connected.
    /// </summary>
    protected override ParameterFormatter CreateTypeBuilder()
    {
      return new DB2ParameterFormatter(GetConnection());
    }

    protected override QuotingStrategy GetDialect()
    {
      return Db2QuotingStrategy.Instance;
    }

    public override int GetMaxLength()
    {
      return 128;
    }

    /// <summary>
    /// Hides the base method with a typed result; the cast throws InvalidCastException if the base
    /// returns any other version type.
    /// </summary>
    internal new Db2ServerVersion GetConnection()
    {
      return (Db2ServerVersion)base.GetConnection();
    }

    /// <summary>
    /// Same typed hiding pattern as GetConnection, for the formatter.
    /// </summary>
    internal new DB2ParameterFormatter GetProvider()
    {
      return (DB2ParameterFormatter)base.GetProvider();
    }
  }
}
