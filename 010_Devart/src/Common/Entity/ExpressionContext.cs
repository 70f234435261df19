/*
 * Second half of the query pipeline: ExpressionContext writes the SQL of a translated query. It
 * visits the provider's expression model and builds SELECT statements (SelectStatement) from
 * nested SqlBuilder fragments; extents are named by symbols (Symbol, CompositeNode) kept in scopes
 * (VariableScopes), and a node is folded into the current statement when the statement can still take
 * it (IsCompatible), otherwise the statement becomes a sub-query of a new one. ScriptContext is the
 * text the fragments are finally written to. The dialect (Db2SqlGenerator) overrides single steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// The text the statement fragments are written to.
  /// </summary>
  internal class ScriptContext
  {
    /// <summary>
    /// Holds every piece written so far in call order, so the order of the SQL text is exactly the
    /// order in which SelectStatement and SqlBuilder call Write and WriteLine; nothing is rendered
    /// until ToString.
    /// </summary>
    private readonly StringBuilder text = new StringBuilder();

    public void Write(string value)
    {
      text.Append(value);
    }

    /// <summary>
    /// AppendLine writes Environment.NewLine, so the line breaks in the generated SQL follow the
    /// platform the code runs on.
    /// </summary>
    public void WriteLine()
    {
      text.AppendLine();
    }

    public override string ToString()
    {
      return text.ToString();
    }
  }

  /// <summary>
  /// A fragment made of strings and other fragments, written in order.
  /// </summary>
  internal class SqlBuilder : IStatementWriter
  {
    /// <summary>
    /// Parts stay unrendered until writing: strings go out as text, and IStatementWriter parts
    /// (symbols, statements, nested builders) write themselves only at output time. A Symbol whose
    /// NewName changes after it was appended therefore still writes its final alias.
    /// </summary>
    private readonly List<object> parts = new List<object>();

    public SqlBuilder()
    {
    }

    public SqlBuilder(ExpressionContext context)
    {
    }

    /// <summary>
    /// Null parts are dropped, so appending the result of a visit that returned null adds nothing
    /// and does not fail later during writing.
    /// </summary>
    public void Append(object part)
    {
      if (part != null)
        parts.Add(part);
    }

    /// <summary>
    /// Unlike Append, this always adds a part, so a builder that only received a line break is no
    /// longer IsEmpty.
    /// </summary>
    public void AppendLine()
    {
      parts.Add(Environment.NewLine);
    }

    /// <summary>
    /// True only while nothing has been appended. SelectStatement uses it to leave out a whole
    /// clause, and the visitors read Select.IsEmpty as "no projection or default columns set yet".
    /// </summary>
    public bool IsEmpty
    {
      get { return parts.Count == 0; }
    }

    /// <summary>
    /// Writes depth-first: a nested fragment writes itself completely before the next part. Any
    /// other object is converted with the invariant culture, so a decimal appended as an object is
    /// written as "1.5", never "1,5".
    /// </summary>
    public virtual void WriteStatement(ScriptContext context, ExpressionContext expressionContext)
    {
      foreach (object part in parts)
      {
        IStatementWriter fragment = part as IStatementWriter;
        if (fragment != null)
          fragment.WriteStatement(context, expressionContext);
        else
          context.Write(Convert.ToString(part, CultureInfo.InvariantCulture));
      }
    }
  }

  /// <summary>
  /// The name of an extent (a table, sub-query or join input) in a statement. Columns maps a
  /// column name to the name it has in the extent's select list when that differs.
  /// </summary>
  internal class Symbol : IStatementWriter
  {
    /// <summary>
    /// Ordinal keys, so a rename recorded under "Id" is found only for exactly "Id". Filled by
    /// ExpressionContext.AddColumn when a default column had to be aliased, and read by
    /// Visit(PropertyExpression).
    /// </summary>
    private readonly Dictionary<string, string> columns = new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// NewName starts equal to Name, and ExpressionContext.CreateSymbol replaces it with a unique
    /// alias; the quoted NewName is what WriteStatement writes. A null columnNames becomes an empty
    /// list, so AddColumns can iterate it without a check.
    /// </summary>
    public Symbol(string name, List<string> columnNames)
    {
      Name = name;
      NewName = name;
      ColumnNames = columnNames ?? new List<string>();
    }

    public string Name { get; private set; }
    public string NewName { get; set; }
    public List<string> ColumnNames { get; set; }

    public Dictionary<string, string> Columns
    {
      get { return columns; }
    }

    /// <summary>
    /// Writes only the quoted alias; Visit(PropertyExpression) appends the dot and the column after
    /// it.
    /// </summary>
    public virtual void WriteStatement(ScriptContext context, ExpressionContext expressionContext)
    {
      context.Write(expressionContext.QuoteIdentifier(NewName));
    }
  }

  /// <summary>
  /// A column of an extent inside a nested join: the outer extent that names it and the inner one
  /// that holds it.
  /// </summary>
  internal class SymbolPair : IStatementWriter
  {
    /// <summary>
    /// Source is the extent the enclosing statement can see; Column is the inner extent that owns
    /// the column. Visit(PropertyExpression) moves Column deeper while Source stays fixed.
    /// </summary>
    public SymbolPair(Symbol source, Symbol column)
    {
      Source = source;
      Column = column;
    }

    public Symbol Source { get; set; }
    public Symbol Column { get; set; }

    /// <summary>
    /// Only Source is written, because a column of an inner extent is reachable only through the
    /// outer alias; the column itself is added by Visit(PropertyExpression).
    /// </summary>
    public void WriteStatement(ScriptContext context, ExpressionContext expressionContext)
    {
      Source.WriteStatement(context, expressionContext);
    }
  }

  /// <summary>
  /// Row limit of a statement (FETCH FIRST n ROWS).
  /// </summary>
  internal class TopClause
  {
    /// <summary>
    /// Null means no FETCH FIRST; HasRowLimit and IsCompatible test it.
    /// </summary>
    public IStatementWriter Count { get; private set; }
    public bool WithTies { get; private set; }

    public void SetCount(IStatementWriter value)
    {
      Count = value;
    }

    public void SetWithTies(bool value)
    {
      WithTies = value;
    }
  }

  /// <summary>
  /// One SELECT statement: its clauses, its extents and the names of its result columns.
  /// </summary>
  internal class SelectStatement : IStatementWriter
  {
    /// <summary>
    /// Each clause has its own builder, so visitors can fill them in any order while WriteStatement
    /// always writes them in SQL order.
    /// </summary>
    private readonly SqlBuilder select = new SqlBuilder();
    private readonly SqlBuilder from = new SqlBuilder();
    private readonly SqlBuilder where = new SqlBuilder();
    private readonly SqlBuilder groupBy = new SqlBuilder();
    private readonly SqlBuilder orderBy = new SqlBuilder();
    private readonly SqlBuilder result = new SqlBuilder();
    /// <summary>
    /// Extents named in this statement's FROM, in order. AddFromSymbolCore appends to it,
    /// AddDefaultColumns derives the select list from it, and VisitInputExpression may replace
    /// several entries with one join symbol.
    /// </summary>
    private readonly List<Symbol> fromExtents = new List<Symbol>();
    /// <summary>
    /// Extents referenced in this statement without being in its FROM, i.e. extents of an enclosing
    /// statement used by a correlated reference. Every value is true, so the dictionary serves as a
    /// set.
    /// </summary>
    private readonly Dictionary<Symbol, bool> outerExtents = new Dictionary<Symbol, bool>();
    private readonly TopClause top = new TopClause();

    public SelectStatement()
    {
      OutputColumns = new List<string>();
    }

    public bool IsDistinct { get; set; }
    public bool IsTopMost { get; set; }
    public SqlBuilder Select { get { return select; } }
    public SqlBuilder From { get { return from; } }
    public SqlBuilder Where { get { return where; } }
    public SqlBuilder GroupBy { get { return groupBy; } }
    public SqlBuilder OrderBy { get { return orderBy; } }

    /// <summary>
    /// Text appended after the statement's conditions by a dialect.
    /// </summary>
    public SqlBuilder Result { get { return result; } }

    public List<Symbol> FromExtents { get { return fromExtents; } }
    public Dictionary<Symbol, bool> OuterExtents { get { return outerExtents; } }
    /// <summary>
    /// Set only by VisitJoin for a statement it creates, and each join input's symbol is added to
    /// it. It is null for any other statement.
    /// </summary>
    public List<Symbol> AllJoinExtents { get; set; }
    public TopClause Top { get { return top; } }

    /// <summary>
    /// Rows to skip (OFFSET), null for none.
    /// </summary>
    public IStatementWriter Skip { get; set; }

    /// <summary>
    /// Names of the result columns in order.
    /// </summary>
    public List<string> OutputColumns { get; set; }

    /// <summary>
    /// Either OFFSET or FETCH FIRST counts, so a statement with only Skip also refuses a later
    /// Filter, GroupBy, Sort or Distinct without becoming a sub-query.
    /// </summary>
    public bool HasRowLimit
    {
      get { return top.Count != null || Skip != null; }
    }

    /// <summary>
    /// Writes SELECT [DISTINCT], the list or *, FROM, WHERE, Result, GROUP BY, ORDER BY and then
    /// the row limit. Every clause after SELECT starts on a new line, and a clause is left out when
    /// its builder is empty.
    /// </summary>
    public virtual void WriteStatement(ScriptContext context, ExpressionContext expressionContext)
    {
      context.Write("SELECT ");
      if (IsDistinct)
        context.Write("DISTINCT ");
      // An empty select list means no projection and no default columns were added, so every
      // column of the FROM is selected with *.
      if (select.IsEmpty)
        context.Write("*");
      else
        select.WriteStatement(context, expressionContext);
      context.WriteLine();
      context.Write("FROM ");
      from.WriteStatement(context, expressionContext);
      if (!where.IsEmpty)
      {
        context.WriteLine();
        context.Write("WHERE ");
        where.WriteStatement(context, expressionContext);
      }
      // Result follows WHERE directly, with no line break or keyword, so a dialect must put its
      // own leading space or newline into it.
      if (!result.IsEmpty)
        result.WriteStatement(context, expressionContext);
      if (!groupBy.IsEmpty)
      {
        context.WriteLine();
        context.Write("GROUP BY ");
        groupBy.WriteStatement(context, expressionContext);
      }
      // Order is kept where it matters: in the outermost statement and with a row limit.
      if (!orderBy.IsEmpty && (IsTopMost || HasRowLimit))
      {
        context.WriteLine();
        context.Write("ORDER BY ");
        orderBy.WriteStatement(context, expressionContext);
      }
      WriteRowLimit(context, expressionContext);
    }

    /// <summary>
    /// Writes the row limit in the dialect's form.
    /// </summary>
    protected virtual void WriteRowLimit(ScriptContext context, ExpressionContext expressionContext)
    {
      // OFFSET is written before FETCH FIRST: Skip 10 with Top 5 gives "OFFSET 10 ROWS" and then
      // "FETCH FIRST 5 ROWS ONLY". Either one can appear alone.
      if (Skip != null)
      {
        context.WriteLine();
        context.Write("OFFSET ");
        Skip.WriteStatement(context, expressionContext);
        context.Write(" ROWS");
      }
      if (top.Count != null)
      {
        context.WriteLine();
        context.Write("FETCH FIRST ");
        top.Count.WriteStatement(context, expressionContext);
        context.Write(" ROWS ONLY");
      }
    }
  }

  /// <summary>
  /// Writes the SQL of a translated query.
  /// </summary>
  internal abstract class ExpressionContext : IResultVisitor<IStatementWriter>
  {
    private readonly VersionInfo serverInfo;
    /// <summary>
    /// The statement being built is on top. The Filter, Project, Sort and GroupBy visitors push
    /// before visiting their inner expressions and pop afterwards, as does VisitJoin for an
    /// outermost join, so Visit(VariableReferenceExpression) records outer references against the
    /// right statement.
    /// </summary>
    private readonly Stack<SelectStatement> selectStatementStack = new Stack<SelectStatement>();
    /// <summary>
    /// One entry per join input being visited: true when that input may add its extents to the
    /// enclosing join's statement instead of building its own. The ON condition is visited with
    /// false on top, so a join inside it starts afresh.
    /// </summary>
    private readonly Stack<bool> isParentAJoinStack = new Stack<bool>();
    /// <summary>
    /// Result column names of fragments that are not SelectStatements (tables, set operations,
    /// collection constructors), keyed by the fragment instance. ColumnsOf reads it when such a
    /// fragment becomes an extent.
    /// </summary>
    private readonly Dictionary<IStatementWriter, List<string>> fragmentColumns = new Dictionary<IStatementWriter, List<string>>();
    /// <summary>
    /// Filled by QuoteIdentifier over the lifetime of this instance. GenerateSql does not clear it.
    /// </summary>
    private readonly List<string> longIdentifiers = new List<string>();
    /// <summary>
    /// Cleared and refilled by each GenerateSql call.
    /// </summary>
    private readonly List<string> unusedParameters = new List<string>();
    /// <summary>
    /// This and functionTranslator are created on first use through the dialect's factory methods;
    /// see Formatter and FunctionTranslator.
    /// </summary>
    private LiteralFormatter formatter;
    private FunctionTranslatorBase functionTranslator;

    /// <summary>
    /// Every extent alias handed out, compared case-insensitively, so "c" and "C" count as the same
    /// alias; only the keys matter. VisitQueryTree does not reset it, so aliases stay unique across
    /// queries written by the same instance.
    /// </summary>
    protected Dictionary<string, int> allExtentNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Replaced by VisitQueryTree for each query. Every relational visitor pushes a scope before
    /// binding its input variable and pops it afterwards.
    /// </summary>
    protected VariableScopes symbolTable = new VariableScopes();

    protected ExpressionContext(VersionInfo serverInfo)
    {
      this.serverInfo = serverInfo;
    }

    #region Dialect members

    protected abstract FunctionTranslatorBase CreateFunctionTranslator();
    protected abstract LiteralFormatter CreateLiteralFormatter();
    protected abstract TypeMappingBase GetTypeMapping();
    protected abstract QuotingStrategy GetQuotingStrategy();

    public abstract int MaxNameLength { get; }

    protected virtual SelectStatement CreateSelectStatement()
    {
      return new SelectStatement();
    }

    #endregion

    #region Properties

    internal VersionInfo ServerInfo
    {
      get { return serverInfo; }
    }

    /// <summary>
    /// Lazy, so the dialect's factory is called at most once per instance and not at all for a
    /// query without literals.
    /// </summary>
    internal LiteralFormatter Formatter
    {
      get
      {
        if (formatter == null)
          formatter = CreateLiteralFormatter();
        return formatter;
      }
    }

    private FunctionTranslatorBase FunctionTranslator
    {
      get
      {
        if (functionTranslator == null)
          functionTranslator = CreateFunctionTranslator();
        return functionTranslator;
      }
    }

    /// <summary>
    /// Identifiers longer than the server allows, to be replaced by short aliases.
    /// </summary>
    internal List<string> LongIdentifiers
    {
      get { return longIdentifiers; }
    }

    /// <summary>
    /// Names of the command parameters that the SQL does not use.
    /// </summary>
    internal List<string> UnusedParameters
    {
      get { return unusedParameters; }
    }

    /// <summary>
    /// Stack.Peek throws InvalidOperationException on an empty stack, so read this only inside a
    /// visitor that has pushed a statement.
    /// </summary>
    private SelectStatement CurrentSelectStatement
    {
      get { return selectStatementStack.Peek(); }
    }

    /// <summary>
    /// False outside any join input, so an outermost join always creates its own statement.
    /// </summary>
    private bool IsParentAJoin
    {
      get { return isParentAJoinStack.Count != 0 && isParentAJoinStack.Peek(); }
    }

    #endregion

    #region Entry points

    /// <summary>
    /// The SQL text of a query; columns receives the type of each result column.
    /// </summary>
    public string GenerateSql(QueryCommandTree tree, out List<ColumnInfo> columns)
    {
      // The statement tree is built completely before anything is written, and unused parameters
      // can only be found in the finished text, so these steps must stay in this order.
      SelectStatement statement = VisitQueryTree(tree, out columns);
      ScriptContext context = new ScriptContext();
      statement.WriteStatement(context, this);
      string sql = context.ToString();
      unusedParameters.Clear();
      // A parameter counts as used when "@name" appears in the SQL and is not followed by a
      // letter, digit or underscore; see ContainsParameter.
      foreach (ParameterReferenceExpression parameter in tree.Parameters)
        if (!ContainsParameter(sql, parameter.ParameterName))
          unusedParameters.Add(parameter.ParameterName);
      return sql;
    }

    private static bool ContainsParameter(string sql, string name)
    {
      string marker = "@" + name;
      int index = sql.IndexOf(marker, StringComparison.Ordinal);
      while (index >= 0)
      {
        int end = index + marker.Length;
        if (end >= sql.Length || !(char.IsLetterOrDigit(sql[end]) || sql[end] == '_'))
          return true;
        index = sql.IndexOf(marker, end, StringComparison.Ordinal);
      }
      return false;
    }

    /// <summary>
    /// The outermost statement of a query.
    /// </summary>
    protected virtual SelectStatement VisitQueryTree(QueryCommandTree tree, out List<ColumnInfo> columns)
    {
      // The result column types come from the tree, not from the generated statement.
      columns = tree.Root.ResultColumns;
      // A fresh table with one base scope for each query, so bindings from a previous query cannot
      // be found.
      symbolTable = new VariableScopes();
      symbolTable.PushScope();
      EntityExpression root = tree.Root.Expression;
      SelectStatement statement;
      // A row-valued root becomes a full statement with default columns; any other root is a
      // single value selected as one column.
      if (IsCollection(root))
        statement = VisitExpressionEnsureSqlStatement(root);
      else
      {
        // A single value: selected from the one-row table.
        statement = CreateSelectStatement();
        statement.Select.Append(root.Accept<IStatementWriter>(this));
        statement.Select.Append(" AS ");
        statement.Select.Append(QuoteIdentifier("C1"));
        // Written as literal FROM text, without quoting.
        statement.From.Append("SYSIBM.SYSDUMMY1");
      }
      // Only the outermost statement is marked, which is what lets it keep an ORDER BY that has no
      // row limit.
      statement.IsTopMost = true;
      return statement;
    }

    /// <summary>
    /// The kinds that yield rows rather than a single value. NewInstance is among them, so a
    /// collection constructor at the root is also treated as a row set.
    /// </summary>
    private static bool IsCollection(EntityExpression expression)
    {
      return expression.In(DbExpressionKind.Project, DbExpressionKind.Filter, DbExpressionKind.Sort, DbExpressionKind.Skip, DbExpressionKind.SkipTake,
        DbExpressionKind.Limit, DbExpressionKind.Distinct, DbExpressionKind.GroupBy, DbExpressionKind.Scan,
        DbExpressionKind.InnerJoin, DbExpressionKind.LeftOuterJoin, DbExpressionKind.FullOuterJoin, DbExpressionKind.CrossJoin,
        DbExpressionKind.UnionAll, DbExpressionKind.Intersect, DbExpressionKind.Except, DbExpressionKind.NewInstance,
        DbExpressionKind.CrossApply, DbExpressionKind.OuterApply);
    }

    #endregion

    #region Statement building

    protected SqlBuilder CreateResultExpression()
    {
      return new SqlBuilder(this);
    }

    /// <summary>
    /// A row-limit value (the count of FETCH FIRST or OFFSET): an integer constant is written as
    /// the plain number the clause requires.
    /// </summary>
    public IStatementWriter Visit(EntityExpression expression)
    {
      // An int, long or short constant of kind Constant is written as bare digits, e.g. 10 becomes
      // "10", without Visit(ArgumentExpression) and the literal formatter. Any other count, such
      // as a parameter, is visited normally and is written as "@name".
      ArgumentExpression constant = expression as ArgumentExpression;
      if (constant != null && constant.Value != null && constant.In(DbExpressionKind.Constant)
          && (constant.Value is int || constant.Value is long || constant.Value is short))
      {
        SqlBuilder result = CreateResultExpression();
        result.Append(Convert.ToString(constant.Value, CultureInfo.InvariantCulture));
        return result;
      }
      return expression.Accept<IStatementWriter>(this);
    }

    internal SelectStatement VisitExpressionEnsureSqlStatement(EntityExpression expression)
    {
      return VisitExpressionEnsureSqlStatement(expression, true);
    }

    internal SelectStatement VisitExpressionEnsureSqlStatement(EntityExpression expression, bool addDefaultColumns)
    {
      SelectStatement result;
      // These four kinds have visitors that return a SelectStatement, so the cast holds for them.
      // Any other input is wrapped by VisitInputExpression under an extent named from "c", made
      // unique.
      if (expression.In(DbExpressionKind.Project, DbExpressionKind.Filter, DbExpressionKind.GroupBy, DbExpressionKind.Sort))
        result = (SelectStatement)expression.Accept<IStatementWriter>(this);
      else
      {
        const string inputVarName = "c";
        Symbol fromSymbol;
        // The scope keeps the binding of "c" from being visible to the caller; the extent itself
        // stays in the statement's FROM.
        symbolTable.PushScope();
        result = VisitInputExpression(expression, inputVarName, out fromSymbol);
        AddFromSymbol(result, inputVarName, fromSymbol, true);
        symbolTable.PopScope();
      }
      // Callers pass false for a Limit argument, so a limit can be added to a statement that has
      // no columns yet, e.g. "SELECT * FROM table AS c FETCH FIRST 5 ROWS ONLY".
      if (addDefaultColumns && result.Select.IsEmpty)
        AddDefaultColumns(result);
      return result;
    }

    /// <summary>
    /// Visits an input; a fragment that is not a statement becomes the FROM of a new one.
    /// </summary>
    private SelectStatement VisitInputExpression(EntityExpression inputExpression, string inputVarName, out Symbol fromSymbol)
    {
      IStatementWriter fragment = inputExpression.Accept<IStatementWriter>(this);
      SelectStatement result = fragment as SelectStatement;
      // A table, set operation or collection constructor is wrapped in a new statement, and its
      // symbol takes the columns recorded for it in fragmentColumns.
      if (result == null)
      {
        result = CreateSelectStatement();
        WrapNonQueryExtent(result, fragment, inputExpression.ExpressionKind);
        fromSymbol = CreateSymbol(inputVarName, ColumnsOf(fragment));
        return result;
      }
      // With no extent recorded, a new symbol over the statement's output columns names it.
      if (result.FromExtents.Count == 0)
        fromSymbol = CreateSymbol(inputVarName, result.OutputColumns);
      else if (result.FromExtents.Count == 1)
        fromSymbol = result.FromExtents[0];
      else
      {
        // Several extents mean a join. They are merged into one CompositeNode named after the
        // input variable, which becomes the only FROM extent, so later property accesses resolve
        // through its nodes; AllJoinExtents is kept as extra nodes.
        CompositeNode joinSymbol = new CompositeNode(inputVarName, null, result.FromExtents);
        joinSymbol.SetExtraNodes(result.AllJoinExtents);
        fromSymbol = joinSymbol;
        result.FromExtents.Clear();
        result.FromExtents.Add(fromSymbol);
      }
      return result;
    }

    /// <summary>
    /// A table scan is used as written, e.g. schema.table. Anything else is put in parentheses as a
    /// derived table, with a leading space that keeps it apart from the text before it.
    /// </summary>
    private void WrapNonQueryExtent(SelectStatement result, IStatementWriter fragment, DbExpressionKind kind)
    {
      if (kind == DbExpressionKind.Scan)
        result.From.Append(fragment);
      else
      {
        result.From.Append(" (");
        result.From.Append(fragment);
        result.From.Append(")");
      }
    }

    /// <summary>
    /// A new symbol whose name is unique among the statement's extents.
    /// </summary>
    private Symbol CreateSymbol(string name, List<string> columns)
    {
      Symbol symbol = new Symbol(name, columns);
      symbol.NewName = GetUniqueExtentName(name);
      return symbol;
    }

    /// <summary>
    /// With "c" and "c1" already taken, "c" yields "c2": the suffix counts up from 1 and stops at
    /// the first free name, which is then reserved.
    /// </summary>
    private string GetUniqueExtentName(string name)
    {
      string candidate = name;
      int index = 0;
      while (allExtentNames.ContainsKey(candidate))
        candidate = name + (++index).ToString(CultureInfo.InvariantCulture);
      allExtentNames[candidate] = 0;
      return candidate;
    }

    /// <summary>
    /// First the recorded columns of a non-statement fragment, then a statement's OutputColumns.
    /// Anything else, including null, gives an empty list, so its symbol contributes no default
    /// columns.
    /// </summary>
    private List<string> ColumnsOf(IStatementWriter fragment)
    {
      List<string> columns;
      if (fragment != null && fragmentColumns.TryGetValue(fragment, out columns))
        return columns;
      SelectStatement statement = fragment as SelectStatement;
      if (statement != null)
        return statement.OutputColumns;
      return new List<string>();
    }

    internal SelectStatement CreateNewSelectStatement(SelectStatement oldStatement, string inputVarName, EntityExpression input, out Symbol fromSymbol)
    {
      // Always finalizes the old statement.
      return CreateNewSelectStatement(oldStatement, inputVarName, true, out fromSymbol);
    }

    /// <summary>
    /// An old statement without a select list first gets explicit default columns, so the outer
    /// statement refers to fixed, de-duplicated names. If its only extent was a join symbol, the
    /// new symbol wraps the same nodes marked distinct, so properties of the join's inputs still
    /// resolve, now through the new alias.
    /// </summary>
    private SelectStatement CreateNewSelectStatement(SelectStatement oldStatement, string inputVarName, bool finalizeOldStatement, out Symbol fromSymbol)
    {
      fromSymbol = null;
      if (finalizeOldStatement && oldStatement.Select.IsEmpty)
      {
        AddDefaultColumns(oldStatement);
        CompositeNode oldJoinSymbol = oldStatement.FromExtents.Count > 0 ? oldStatement.FromExtents[0] as CompositeNode : null;
        if (oldJoinSymbol != null)
        {
          CompositeNode newJoinSymbol = new CompositeNode(inputVarName, oldStatement.OutputColumns, oldJoinSymbol.Nodes);
          newJoinSymbol.SetDistinct(true);
          newJoinSymbol.SetExtraNodes(oldJoinSymbol.ExtraNodes);
          newJoinSymbol.NewName = GetUniqueExtentName(inputVarName);
          fromSymbol = newJoinSymbol;
        }
      }
      // Otherwise a plain symbol over the old statement's output columns, with a unique alias.
      if (fromSymbol == null)
        fromSymbol = CreateSymbol(inputVarName, oldStatement.OutputColumns);
      // The old statement becomes the parenthesised FROM of a new one. The caller must still call
      // AddFromSymbol, which appends " AS alias" after the closing parenthesis.
      SelectStatement selectStatement = CreateSelectStatement();
      selectStatement.From.Append("(");
      selectStatement.From.Append(oldStatement);
      selectStatement.From.AppendLine();
      selectStatement.From.Append(")");
      return selectStatement;
    }

    internal void AddFromSymbol(SelectStatement selectStatement, string inputVarName, Symbol fromSymbol, bool addToSymbolTable)
    {
      AddFromSymbolCore(selectStatement, inputVarName, fromSymbol, addToSymbolTable);
    }

    /// <summary>
    /// Adds the extent to the statement's FROM (once) and, if asked, to the current scope.
    /// </summary>
    protected virtual void AddFromSymbolCore(SelectStatement selectStatement, string inputVarName, Symbol fromSymbol, bool addToSymbolTable)
    {
      // Comparing with the first extent keeps a statement that was folded into from getting its
      // own extent appended twice, e.g. when a Filter reuses the single extent returned by
      // VisitInputExpression.
      if (selectStatement.FromExtents.Count == 0 || fromSymbol != selectStatement.FromExtents[0])
      {
        selectStatement.FromExtents.Add(fromSymbol);
        selectStatement.From.Append(" AS ");
        selectStatement.From.Append(fromSymbol);
        // The symbol's Name is reserved as well, so later generated aliases avoid it.
        allExtentNames[fromSymbol.Name] = 0;
      }
      // Binds the variable in the current scope. The Limit and Distinct visitors pass false, since
      // no expression refers to their wrapper alias.
      if (addToSymbolTable)
        symbolTable.SetVariable(inputVarName, fromSymbol);
    }

    /// <summary>
    /// Selects every column of the statement's extents; a name used twice gets a numbered alias,
    /// which the extent symbol remembers for later references.
    /// </summary>
    private void AddDefaultColumns(SelectStatement selectStatement)
    {
      List<string> output = new List<string>();
      // Case-insensitive, so "Id" from one joined table and "ID" from another collide, and the
      // second is aliased "ID1".
      HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      string separator = "";
      foreach (Symbol symbol in selectStatement.FromExtents)
        AddColumns(selectStatement, symbol, output, used, ref separator);
      selectStatement.OutputColumns = output;
    }

    /// <summary>
    /// A join symbol that is not distinct is flattened into its input extents. A distinct one,
    /// which stands for a join wrapped as a sub-query, is a single extent whose own column names
    /// are selected through its alias.
    /// </summary>
    private void AddColumns(SelectStatement selectStatement, Symbol symbol, List<string> output, HashSet<string> used, ref string separator)
    {
      CompositeNode joinSymbol = symbol as CompositeNode;
      if (joinSymbol != null)
      {
        if (!joinSymbol.IsDistinct)
        {
          foreach (Symbol extent in joinSymbol.Nodes)
            AddColumns(selectStatement, extent, output, used, ref separator);
          return;
        }
        foreach (string column in joinSymbol.ColumnNames)
          AddColumn(selectStatement, joinSymbol, column, column, output, used, ref separator, null);
        return;
      }
      // A column the extent has already renamed is read under its renamed name, while its alias
      // starts from the original name.
      foreach (string column in symbol.ColumnNames)
      {
        string current;
        if (!symbol.Columns.TryGetValue(column, out current))
          current = column;
        AddColumn(selectStatement, symbol, current, column, output, used, ref separator, symbol);
      }
    }

    /// <summary>
    /// sourceName is the column as the extent exposes it, and name is the one wanted. For extents a
    /// and b that both have Id: a writes a.Id; b finds Id taken, chooses Id1, writes b.Id AS Id1
    /// and records Columns["Id"] = "Id1" on b for Visit(PropertyExpression).
    /// </summary>
    private void AddColumn(SelectStatement selectStatement, Symbol source, string sourceName, string name, List<string> output,
      HashSet<string> used, ref string separator, Symbol owner)
    {
      string alias = name;
      int index = 0;
      while (used.Contains(alias))
        alias = name + (++index).ToString(CultureInfo.InvariantCulture);
      used.Add(alias);
      output.Add(alias);
      // Only a plain extent records the rename; for a distinct join symbol owner is null.
      if (owner != null && alias != name)
        owner.Columns[name] = alias;
      selectStatement.Select.Append(separator);
      selectStatement.Select.Append(source);
      selectStatement.Select.Append(".");
      selectStatement.Select.Append(QuoteIdentifier(sourceName));
      // AS is written whenever the alias differs from the exposed name, which includes a renamed
      // column getting its original name back.
      if (alias != sourceName)
      {
        selectStatement.Select.Append(" AS ");
        selectStatement.Select.Append(QuoteIdentifier(alias));
      }
      separator = ", ";
    }

    /// <summary>
    /// True when the statement can still take a node of the kind without becoming a sub-query.
    /// </summary>
    internal bool IsCompatible(SelectStatement result, DbExpressionKind expressionKind)
    {
      // Each case lists what a clause of that kind must not follow within one SELECT. When a test
      // fails, the caller wraps the statement with CreateNewSelectStatement and adds the clause to
      // the outer one.
      switch (expressionKind)
      {
        case DbExpressionKind.Distinct:
          // DISTINCT in the same SELECT would apply before ORDER BY and the row limit, so an
          // ordered or limited statement must be wrapped first.
          return !result.HasRowLimit && result.OrderBy.IsEmpty;
        case DbExpressionKind.Filter:
          // A second predicate makes a new statement because Where must be empty. A predicate
          // after a projection, grouping or row limit would otherwise filter the wrong rows.
          return result.Select.IsEmpty && result.Where.IsEmpty && result.GroupBy.IsEmpty && !result.HasRowLimit;
        case DbExpressionKind.GroupBy:
          return result.Select.IsEmpty && result.GroupBy.IsEmpty && result.OrderBy.IsEmpty && !result.HasRowLimit;
        case DbExpressionKind.Limit:
        case DbExpressionKind.Element:
          // One FETCH FIRST per statement. Skip alone does not block it, so Skip followed by Limit
          // share a statement and write OFFSET and then FETCH FIRST.
          return result.Top.Count == null;
        case DbExpressionKind.Project:
          // A projection may fold over a filtered, sorted or limited statement, since the select
          // list is computed over the rows those clauses leave.
          return result.Select.IsEmpty && result.GroupBy.IsEmpty && !result.IsDistinct;
        case DbExpressionKind.Skip:
        case DbExpressionKind.Sort:
          // Skip uses the Sort rule because a Skip node carries its own sort keys; see
          // Visit(SkipSource).
          return result.Select.IsEmpty && result.GroupBy.IsEmpty && result.OrderBy.IsEmpty && !result.IsDistinct && !result.HasRowLimit;
        default:
          throw new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", expressionKind));
      }
    }

    #endregion

    #region Relational nodes

    /// <summary>
    /// A defining query is written as its own SQL in parentheses, with no table name. A table is
    /// written as its quoted name, schema-qualified when a schema is given.
    /// </summary>
    public virtual IStatementWriter Visit(ScanExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      DefiningQueryTable query = e as DefiningQueryTable;
      if (query != null)
      {
        result.Append("(");
        result.Append(query.Sql);
        result.Append(")");
      }
      else if (!string.IsNullOrEmpty(e.SchemaName))
      {
        result.Append(QuoteIdentifier(e.SchemaName));
        result.Append(".");
      }
      if (query == null)
        result.Append(QuoteIdentifier(e.TableName));
      // The property names become the fragment's columns, so default columns over this table
      // select by property name.
      fragmentColumns[result] = e.Columns.Select(c => c.PropertyName).ToList();
      return result;
    }

    public virtual IStatementWriter Visit(FilterExpression e)
    {
      // The predicate's variable is the name the predicate uses for its input, and it is bound to
      // the input's extent.
      string inputVarName = e.GetPredicate().VariableName;
      Symbol fromSymbol;
      SelectStatement result = VisitInputExpression(e.GetInput(), inputVarName, out fromSymbol);
      // An input that cannot take a WHERE becomes a sub-query of a new statement with a new extent
      // symbol.
      if (!IsCompatible(result, DbExpressionKind.Filter))
        result = CreateNewSelectStatement(result, inputVarName, true, out fromSymbol);
      // The statement and a scope are pushed before the predicate is visited, so references in it
      // resolve to fromSymbol and outer references are recorded against this statement.
      selectStatementStack.Push(result);
      symbolTable.PushScope();
      AddFromSymbol(result, inputVarName, fromSymbol, true);
      result.Where.Append(e.GetPredicate().Expression.Accept<IStatementWriter>(this));
      symbolTable.PopScope();
      selectStatementStack.Pop();
      return result;
    }

    /// <summary>
    /// Project is the only kind handled for this node type.
    /// </summary>
    public virtual IStatementWriter Visit(RowsetExpression e)
    {
      switch (e.ExpressionKind)
      {
        case DbExpressionKind.Project:
          return VisitProject(e);
        default:
          throw new NotSupportedException(string.Format("The expression '{0}' is not supported.", e.ExpressionKind));
      }
    }

    private IStatementWriter VisitProject(RowsetExpression e)
    {
      Symbol fromSymbol;
      SelectStatement result = VisitInputExpression(e.Input.Expression, e.Input.VariableName, out fromSymbol);
      if (!IsCompatible(result, DbExpressionKind.Project))
        result = CreateNewSelectStatement(result, e.Input.VariableName, true, out fromSymbol);
      selectStatementStack.Push(result);
      symbolTable.PushScope();
      AddFromSymbol(result, e.Input.VariableName, fromSymbol, true);
      NewInstanceExpression row = e.Projection as NewInstanceExpression;
      // The row is split into separate columns only when every initializer has a name and none is
      // "X" among several. Initializers A and B give "expr AS A, expr AS B" with OutputColumns A,
      // B; otherwise the whole projection is one column named "X".
      if (row != null && row.Initializers.All(i => i.VariableName != null && !(i.VariableName == "X" && row.Initializers.Count > 1)))
      {
        List<string> output = new List<string>();
        string separator = "";
        foreach (ColumnInitializer initializer in row.Initializers)
        {
          result.Select.Append(separator);
          result.Select.Append(initializer.Expression.Accept<IStatementWriter>(this));
          result.Select.Append(" AS ");
          result.Select.Append(QuoteIdentifier(initializer.VariableName));
          output.Add(initializer.VariableName);
          separator = ", ";
        }
        // Replaces any earlier list, so an enclosing statement sees exactly the projected names.
        result.OutputColumns = output;
      }
      else
      {
        result.Select.Append(e.Projection.Accept<IStatementWriter>(this));
        result.Select.Append(" AS ");
        result.Select.Append(QuoteIdentifier("X"));
        result.OutputColumns = new List<string> { "X" };
      }
      symbolTable.PopScope();
      selectStatementStack.Pop();
      return result;
    }

    public virtual IStatementWriter Visit(OrderByExpression e)
    {
      return VisitSort(e, DbExpressionKind.Sort);
    }

    /// <summary>
    /// The OFFSET shares a statement with its sort keys, because OFFSET depends on the ORDER BY of
    /// the same SELECT.
    /// </summary>
    public virtual IStatementWriter Visit(SkipSource e)
    {
      SelectStatement result = VisitSort(e, DbExpressionKind.Skip);
      // The count is visited after the sort is built and outside its scope.
      result.Skip = Visit(e.Count);
      return result;
    }

    private SelectStatement VisitSort(RowsetExpression e, DbExpressionKind kind)
    {
      Symbol fromSymbol;
      SelectStatement result = VisitInputExpression(e.Input.Expression, e.Input.VariableName, out fromSymbol);
      if (!IsCompatible(result, kind))
        result = CreateNewSelectStatement(result, e.Input.VariableName, true, out fromSymbol);
      selectStatementStack.Push(result);
      symbolTable.PushScope();
      AddFromSymbol(result, e.Input.VariableName, fromSymbol, true);
      string separator = "";
      // Keys are written in order with their direction, e.g. Name ascending and Id descending give
      // "c.Name ASC, c.Id DESC", with the names quoted by the dialect.
      foreach (SortKey key in e.SortOrder)
      {
        result.OrderBy.Append(separator);
        result.OrderBy.Append(key.Expression.Accept<IStatementWriter>(this));
        result.OrderBy.Append(key.Ascending ? " ASC" : " DESC");
        separator = ", ";
      }
      symbolTable.PopScope();
      selectStatementStack.Pop();
      return result;
    }

    public virtual IStatementWriter Visit(LimitExpression e)
    {
      // Without default columns, a limit over a plain scan stays "SELECT * ... FETCH FIRST n ROWS
      // ONLY".
      SelectStatement result = VisitExpressionEnsureSqlStatement(e.Argument, false);
      if (!IsCompatible(result, DbExpressionKind.Limit))
      {
        Symbol fromSymbol;
        // A statement that already has FETCH FIRST becomes a sub-query aliased from "top". The
        // alias is not bound, since nothing refers to it.
        result = CreateNewSelectStatement(result, "top", true, out fromSymbol);
        AddFromSymbol(result, "top", fromSymbol, false);
      }
      // A constant count is written as bare digits; see Visit(EntityExpression).
      result.Top.SetCount(Visit(e.Limit));
      result.Top.SetWithTies(e.WithTies);
      return result;
    }

    public virtual IStatementWriter Visit(ElementExpression e)
    {
      switch (e.ExpressionKind)
      {
        case DbExpressionKind.Distinct:
        {
          SelectStatement result = VisitExpressionEnsureSqlStatement(e.Argument);
          if (!IsCompatible(result, DbExpressionKind.Distinct))
          {
            Symbol fromSymbol;
            result = CreateNewSelectStatement(result, "distinct", true, out fromSymbol);
            AddFromSymbol(result, "distinct", fromSymbol, false);
          }
          // Set after any wrapping, so DISTINCT applies to this statement's select list;
          // IsCompatible then refuses to fold a later projection into it.
          result.IsDistinct = true;
          return result;
        }
        case DbExpressionKind.Element:
        {
          // The argument's statement in parentheses serves as a sub-query that gives a single
          // value.
          SqlBuilder result = CreateResultExpression();
          result.Append("(");
          result.Append(VisitExpressionEnsureSqlStatement(e.Argument));
          result.Append(")");
          return result;
        }
        default:
          throw new NotSupportedException(string.Format("The expression '{0}' is not supported.", e.ExpressionKind));
      }
    }

    /// <summary>
    /// The argument becomes a complete statement with default columns inside EXISTS.
    /// </summary>
    public virtual IStatementWriter Visit(ExistsExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append("EXISTS (");
      result.Append(VisitExpressionEnsureSqlStatement(e.Argument));
      result.Append(")");
      return result;
    }

    public virtual IStatementWriter Visit(SubqueryExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append("(");
      result.Append(VisitExpressionEnsureSqlStatement(e.Argument));
      result.Append(")");
      return result;
    }

    public virtual IStatementWriter Visit(UnionAllExpression e)
    {
      return VisitSetOperation(e, "UNION ALL");
    }

    /// <summary>
    /// Intersect, Except and CrossJoin go through DefaultVisit, so a dialect can replace each one
    /// by overriding just that Visit method.
    /// </summary>
    public virtual IStatementWriter Visit(IntersectExpression e)
    {
      return DefaultVisit(e);
    }

    public virtual IStatementWriter Visit(ExceptExpression e)
    {
      return DefaultVisit(e);
    }

    /// <summary>
    /// Both sides become complete statements with their own columns. The combined fragment takes
    /// its column names from the left side, which is what ColumnsOf returns when it becomes an
    /// extent.
    /// </summary>
    private IStatementWriter VisitSetOperation(SetOperationExpression e, string separator)
    {
      SelectStatement left = VisitExpressionEnsureSqlStatement(e.Left);
      SelectStatement right = VisitExpressionEnsureSqlStatement(e.Right);
      SqlBuilder result = CreateResultExpression();
      result.Append(left);
      result.AppendLine();
      result.Append(separator);
      result.AppendLine();
      result.Append(right);
      fragmentColumns[result] = left.OutputColumns;
      return result;
    }

    public virtual IStatementWriter Visit(JoinExpression e)
    {
      // CrossJoin and every other kind fall to the comma form; only the three kinds listed get an
      // ON condition.
      string joinString;
      switch (e.ExpressionKind)
      {
        case DbExpressionKind.InnerJoin:
          joinString = "INNER JOIN";
          break;
        case DbExpressionKind.LeftOuterJoin:
          joinString = "LEFT OUTER JOIN";
          break;
        case DbExpressionKind.FullOuterJoin:
          joinString = "FULL OUTER JOIN";
          break;
        default:
          joinString = ",";
          break;
      }
      return VisitJoin(e.Inputs, e.ExpressionKind, joinString, e.Condition);
    }

    public virtual IStatementWriter Visit(CrossJoinExpression e)
    {
      return DefaultVisit(e);
    }

    public virtual IStatementWriter Visit(BinaryExpression2 e)
    {
      throw new NotSupportedException(string.Format("{0} is not supported.", e.ExpressionKind));
    }

    private IStatementWriter VisitJoin(List<ExpressionBinding> inputs, DbExpressionKind joinKind, string joinString, EntityExpression joinCondition)
    {
      SelectStatement result;
      // An outermost join gets a new statement with an AllJoinExtents list and pushes it; a nested
      // join writes into the current statement, so all its inputs land in one FROM.
      if (!IsParentAJoin)
      {
        result = CreateSelectStatement();
        result.AllJoinExtents = new List<Symbol>();
        selectStatementStack.Push(result);
      }
      else
        result = CurrentSelectStatement;
      symbolTable.PushScope();
      string separator = "";
      bool isLeftMostInput = true;
      foreach (ExpressionBinding input in inputs)
      {
        // Inputs after the first start on a new line and are preceded by the join keyword; the
        // first gets only a space.
        if (separator.Length != 0)
          result.From.AppendLine();
        result.From.Append(separator + " ");
        // A scan may add its extent directly, and a leftmost input that is itself a join is
        // flattened into this FROM. Any other input, including a join on the right, builds its own
        // statement and is wrapped as a sub-query.
        bool needsJoinContext = input.Expression.IsKind(DbExpressionKind.Scan)
          || (isLeftMostInput && IsJoinExpression(input.Expression));
        isParentAJoinStack.Push(needsJoinContext);
        // Marks where this input's extents start, so a flattened nested join can collect exactly
        // the extents it added.
        int fromSymbolStart = result.FromExtents.Count;
        IStatementWriter fragment = input.Expression.Accept<IStatementWriter>(this);
        isParentAJoinStack.Pop();
        ProcessJoinInputResult(fragment, result, input, fromSymbolStart);
        separator = joinString;
        isLeftMostInput = false;
      }
      // The ON is written after all inputs. For a flattened nested join it therefore follows that
      // join's own inputs, before the next input of the outer join.
      if (joinKind == DbExpressionKind.InnerJoin || joinKind == DbExpressionKind.LeftOuterJoin || joinKind == DbExpressionKind.FullOuterJoin)
      {
        result.From.Append(" ON ");
        // False on top, so a sub-query in the condition builds its own statement instead of
        // joining this FROM.
        isParentAJoinStack.Push(false);
        result.From.Append(joinCondition.Accept<IStatementWriter>(this));
        isParentAJoinStack.Pop();
      }
      symbolTable.PopScope();
      // After the inputs, the top of isParentAJoinStack is the caller's entry again, so the
      // statement is popped only when this call pushed it.
      if (!IsParentAJoin)
        selectStatementStack.Pop();
      return result;
    }

    private static bool IsJoinExpression(EntityExpression e)
    {
      return e.In(DbExpressionKind.InnerJoin, DbExpressionKind.LeftOuterJoin, DbExpressionKind.FullOuterJoin, DbExpressionKind.CrossJoin);
    }

    /// <summary>
    /// When result and fragment differ, the input built a fragment of its own; when they are the
    /// same, a nested join wrote straight into this statement.
    /// </summary>
    private void ProcessJoinInputResult(IStatementWriter fragment, SelectStatement result, ExpressionBinding input, int fromSymbolStart)
    {
      Symbol fromSymbol = null;
      if (result != fragment)
      {
        SelectStatement statement = fragment as SelectStatement;
        List<string> columns;
        if (statement != null)
        {
          // A sub-query without columns gets explicit columns first. If it is a join, or wraps
          // one, its symbol becomes a distinct CompositeNode, so properties of its inputs are
          // written as alias.column.
          if (statement.Select.IsEmpty)
          {
            AddDefaultColumns(statement);
            CompositeNode oldJoinSymbol = statement.FromExtents.Count > 0 ? statement.FromExtents[0] as CompositeNode : null;
            if (IsJoinExpression(input.Expression) || oldJoinSymbol != null)
            {
              CompositeNode newJoinSymbol = new CompositeNode(input.VariableName, statement.OutputColumns, oldJoinSymbol != null ? oldJoinSymbol.Nodes : statement.FromExtents);
              newJoinSymbol.SetDistinct(true);
              if (oldJoinSymbol != null)
                newJoinSymbol.SetExtraNodes(oldJoinSymbol.ExtraNodes);
              newJoinSymbol.NewName = GetUniqueExtentName(input.VariableName);
              fromSymbol = newJoinSymbol;
            }
          }
          // Wrapped as " ( statement )", and AddFromSymbol then appends " AS alias".
          result.From.Append(" (");
          result.From.Append(statement);
          result.From.Append(" )");
          columns = statement.OutputColumns;
        }
        else
        {
          if (input.Expression.IsKind(DbExpressionKind.Scan))
            result.From.Append(fragment);
          else
            WrapNonQueryExtent(result, fragment, input.Expression.ExpressionKind);
          columns = ColumnsOf(fragment);
        }
        if (fromSymbol == null)
          fromSymbol = CreateSymbol(input.VariableName, columns);
        AddFromSymbol(result, input.VariableName, fromSymbol, true);
        // Every input's symbol is also collected in the join statement's AllJoinExtents.
        result.AllJoinExtents.Add(fromSymbol);
      }
      else
      {
        // A nested join folded into this one: its extents become one join symbol.
        List<Symbol> extents = new List<Symbol>();
        // Everything added since fromSymbolStart belongs to the nested join. Those extents are
        // replaced by one CompositeNode bound to the input's variable, with no alias written,
        // since they stay in this FROM; AllJoinExtents is left as it is.
        for (int i = fromSymbolStart; i < result.FromExtents.Count; i++)
          extents.Add(result.FromExtents[i]);
        result.FromExtents.RemoveRange(fromSymbolStart, result.FromExtents.Count - fromSymbolStart);
        fromSymbol = new CompositeNode(input.VariableName, null, extents);
        result.FromExtents.Add(fromSymbol);
        symbolTable.SetVariable(input.VariableName, fromSymbol);
      }
    }

    /// <summary>
    /// Keys and aggregates make up the whole select list. The group variable is bound to the same
    /// extent as the input, so aggregate arguments refer to the input's columns.
    /// </summary>
    public virtual IStatementWriter Visit(GroupByExpression e)
    {
      Symbol fromSymbol;
      SelectStatement result = VisitInputExpression(e.Input.Expression, e.Input.VariableName, out fromSymbol);
      if (!IsCompatible(result, DbExpressionKind.GroupBy))
        result = CreateNewSelectStatement(result, e.Input.VariableName, true, out fromSymbol);
      selectStatementStack.Push(result);
      symbolTable.PushScope();
      AddFromSymbol(result, e.Input.VariableName, fromSymbol, true);
      symbolTable.SetVariable(e.GroupVariableName, fromSymbol);
      List<string> output = new List<string>();
      string separator = "";
      foreach (KeyValuePair<string, EntityExpression> key in e.Keys)
      {
        // Each key is visited once and the same fragment goes into GROUP BY and SELECT, so the two
        // stay identical: key K over c.Name gives "GROUP BY c.Name" and "c.Name AS K".
        IStatementWriter keySql = key.Value.Accept<IStatementWriter>(this);
        result.GroupBy.Append(separator);
        result.GroupBy.Append(keySql);
        result.Select.Append(separator);
        result.Select.Append(keySql);
        result.Select.Append(" AS ");
        result.Select.Append(QuoteIdentifier(key.Key));
        output.Add(key.Key);
        separator = ", ";
      }
      foreach (KeyValuePair<string, AggregateCall> aggregate in e.Aggregates)
      {
        result.Select.Append(separator);
        // Aggregates are translated by the dialect's function translator and follow the keys, so
        // OutputColumns lists the keys first and then the aggregates.
        result.Select.Append(FunctionTranslator.TranslateAggregate(aggregate.Value));
        result.Select.Append(" AS ");
        result.Select.Append(QuoteIdentifier(aggregate.Key));
        output.Add(aggregate.Key);
        separator = ", ";
      }
      result.OutputColumns = output;
      symbolTable.PopScope();
      selectStatementStack.Pop();
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitNewInstance(NewInstanceExpression e)
    {
      return VisitNewInstance(e);
    }

    /// <summary>
    /// A collection constructor: one row per element.
    /// </summary>
    protected virtual IStatementWriter VisitNewInstance(NewInstanceExpression e)
    {
      // Two initializers give "SELECT 1 AS X FROM SYSIBM.SYSDUMMY1 UNION ALL SELECT 2 AS X FROM
      // SYSIBM.SYSDUMMY1". The single column X is recorded, so an extent over it selects X by
      // default. No initializers give an empty fragment.
      SqlBuilder result = CreateResultExpression();
      string separator = "";
      foreach (ColumnInitializer initializer in e.Initializers)
      {
        result.Append(separator);
        result.Append("SELECT ");
        result.Append(initializer.Expression.Accept<IStatementWriter>(this));
        result.Append(" AS X FROM SYSIBM.SYSDUMMY1");
        separator = " UNION ALL ";
      }
      fragmentColumns[result] = new List<string> { "X" };
      return result;
    }

    public virtual IStatementWriter Visit(TupleExpression e)
    {
      // Items are written as a parenthesised, comma-separated list.
      SqlBuilder result = CreateResultExpression();
      result.Append("(");
      string separator = "";
      foreach (EntityExpression item in e.Items)
      {
        result.Append(separator);
        result.Append(item.Accept<IStatementWriter>(this));
        separator = ", ";
      }
      result.Append(")");
      return result;
    }

    #endregion

    #region Scalar nodes

    public virtual IStatementWriter Visit(VariableReferenceExpression e)
    {
      // Returns the bound symbol itself, which writes its alias; a property access then adds the
      // column.
      Symbol result = symbolTable.LookupVariable(e.VariableName);
      if (result == null)
        throw new InvalidOperationException(string.Format("The variable '{0}' is not bound.", e.VariableName));
      // A symbol missing from the current FROM belongs to an enclosing statement and is recorded
      // as an outer extent. Outside any statement nothing is recorded.
      if (selectStatementStack.Count > 0 && !CurrentSelectStatement.FromExtents.Contains(result))
        CurrentSelectStatement.OuterExtents[result] = true;
      return result;
    }

    public virtual IStatementWriter Visit(PropertyExpression e)
    {
      // The instance decides the form: a join symbol, a symbol pair from a wrapped join, or
      // anything else written as instance.column.
      IStatementWriter instanceSql = e.Instance.Accept<IStatementWriter>(this);
      CompositeNode joinSymbol = instanceSql as CompositeNode;
      if (joinSymbol != null)
      {
        // A join symbol that is not distinct gives the inner extent directly, since its inputs
        // share the current FROM. A distinct one gives a pair, so the column is written through
        // the sub-query's alias.
        Symbol extent = joinSymbol.NodesByName[e.PropertyName];
        if (joinSymbol.IsDistinct)
          return new SymbolPair(joinSymbol, extent);
        return extent;
      }
      SymbolPair symbolPair = instanceSql as SymbolPair;
      if (symbolPair != null)
      {
        // A join nested inside a wrapped join: Column moves one level deeper while Source, the
        // visible alias, stays the same.
        CompositeNode columnJoinSymbol = symbolPair.Column as CompositeNode;
        if (columnJoinSymbol != null)
        {
          symbolPair.Column = columnJoinSymbol.NodesByName[e.PropertyName];
          return symbolPair;
        }
        string renamed;
        SqlBuilder pairResult = CreateResultExpression();
        pairResult.Append(symbolPair.Source);
        pairResult.Append(".");
        // At the innermost extent the pair is written as outer alias and column, using the name
        // AddColumn gave it if the column was renamed.
        pairResult.Append(QuoteIdentifier(symbolPair.Column.Columns.TryGetValue(e.PropertyName, out renamed) ? renamed : e.PropertyName));
        return pairResult;
      }
      SqlBuilder result = CreateResultExpression();
      result.Append(instanceSql);
      result.Append(".");
      Symbol symbol = instanceSql as Symbol;
      string column;
      // A Symbol's recorded rename wins: with Columns["Id"] = "Id1" the property Id is written as
      // alias."Id1".
      if (symbol != null && symbol.Columns.TryGetValue(e.PropertyName, out column))
        result.Append(QuoteIdentifier(column));
      else
        result.Append(QuoteIdentifier(e.PropertyName));
      return result;
    }

    public virtual IStatementWriter Visit(ParameterReferenceExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      // Written as "@" and the bare name without quoting, which is the form ContainsParameter
      // searches for.
      result.Append("@" + e.ParameterName);
      return result;
    }

    public virtual IStatementWriter Visit(ArgumentExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      // Both null and DBNull become NULL, cast to the node's store type when one applies.
      if (e.Value == null || e.Value == DBNull.Value)
      {
        AppendExpression(result, "NULL", e);
        return result;
      }
      // The dialect's formatter produces the literal text, and AppendCast lets a dialect add a
      // cast around it.
      AppendCast(result, Formatter.FormatLiteral(e), e);
      return result;
    }

    public virtual IStatementWriter Visit(ColumnExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append(QuoteIdentifier(e.Name));
      return result;
    }

    public virtual IStatementWriter Visit(NullExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      AppendExpression(result, "NULL", e);
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitNull(NullExpression e)
    {
      return Visit(e);
    }

    public virtual IStatementWriter Visit(CastExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      // A cast is written only when the node's type maps to a store type; otherwise the operand is
      // written as it is.
      AppendExpression(result, e.GetOperand().Accept<IStatementWriter>(this), e);
      return result;
    }

    /// <summary>
    /// Each comparison and logical operator is fully parenthesised, e.g. "(a AND (b = c))", so
    /// nesting never depends on SQL operator precedence.
    /// </summary>
    public virtual IStatementWriter Visit(BinaryExpression e)
    {
      string op;
      switch (e.ExpressionKind)
      {
        case DbExpressionKind.And: op = " AND "; break;
        case DbExpressionKind.Or: op = " OR "; break;
        case DbExpressionKind.Equals: op = " = "; break;
        case DbExpressionKind.NotEquals: op = " <> "; break;
        case DbExpressionKind.GreaterThan: op = " > "; break;
        case DbExpressionKind.GreaterThanOrEquals: op = " >= "; break;
        case DbExpressionKind.LessThan: op = " < "; break;
        case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
        default:
          throw new NotSupportedException(string.Format("The operator '{0}' is not supported.", e.ExpressionKind));
      }
      SqlBuilder result = CreateResultExpression();
      result.Append("(");
      result.Append(e.Left.Accept<IStatementWriter>(this));
      result.Append(op);
      result.Append(e.Right.Accept<IStatementWriter>(this));
      result.Append(")");
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitAnd(AndExpression e)
    {
      return Visit((BinaryExpression)e);
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitNot(NotExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append("NOT (");
      result.Append(e.Argument.Accept<IStatementWriter>(this));
      result.Append(")");
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitIsNull(IsNullExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append("(");
      result.Append(e.Argument.Accept<IStatementWriter>(this));
      result.Append(" IS NULL)");
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitSql(SqlExpression e)
    {
      // The SQL text is inserted exactly as given.
      SqlBuilder result = CreateResultExpression();
      result.Append(e.SqlText);
      return result;
    }

    IStatementWriter IResultVisitor<IStatementWriter>.VisitFunction(FunctionExpression e)
    {
      return Visit(e);
    }

    public virtual IStatementWriter Visit(InExpression e)
    {
      // Written as "(x IN (a, b))", with each value visited in order; an empty value list gives
      // "IN ()".
      SqlBuilder result = CreateResultExpression();
      result.Append("(");
      result.Append(e.GetOperand().Accept<IStatementWriter>(this));
      result.Append(" IN (");
      string separator = "";
      foreach (EntityExpression value in e.GetValues())
      {
        result.Append(separator);
        result.Append(value.Accept<IStatementWriter>(this));
        separator = ", ";
      }
      result.Append("))");
      return result;
    }

    public virtual IStatementWriter Visit(LikeExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      AppendLike(result, e);
      return result;
    }

    protected virtual void AppendLike(SqlBuilder builder, LikeExpression e)
    {
      builder.Append("(");
      builder.Append(e.GetInput().Accept<IStatementWriter>(this));
      builder.Append(e.IsNegated() ? " NOT LIKE " : " LIKE ");
      builder.Append(e.GetPattern().Accept<IStatementWriter>(this));
      // The ESCAPE clause is added only when an escape expression is given.
      if (e.GetEscape() != null)
      {
        builder.Append(" ESCAPE ");
        builder.Append(e.GetEscape().Accept<IStatementWriter>(this));
      }
      builder.Append(")");
    }

    public virtual IStatementWriter Visit(ArithmeticExpression e)
    {
      return DefaultVisit(e);
    }

    /// <summary>
    /// The generic translation of a node that a dialect may replace.
    /// </summary>
    protected IStatementWriter DefaultVisit(EntityExpression e)
    {
      // Checks the node's type in this order; any other node throws NotSupportedException.
      ArithmeticExpression arithmetic = e as ArithmeticExpression;
      if (arithmetic != null)
        return WriteArithmetic(arithmetic);
      IntersectExpression intersect = e as IntersectExpression;
      if (intersect != null)
        return VisitSetOperation(intersect, "INTERSECT");
      ExceptExpression except = e as ExceptExpression;
      if (except != null)
        return VisitSetOperation(except, "EXCEPT");
      CrossJoinExpression crossJoin = e as CrossJoinExpression;
      if (crossJoin != null)
        return VisitJoin(crossJoin.Inputs, DbExpressionKind.CrossJoin, ",", null);
      throw new NotSupportedException(string.Format("The expression '{0}' is not supported.", e.ExpressionKind));
    }

    private IStatementWriter WriteArithmetic(ArithmeticExpression e)
    {
      SqlBuilder result = CreateResultExpression();
      // Unary minus takes one argument and parenthesises it, e.g. "-(c.A)"; every other operator
      // takes two and is written "(left op right)".
      if (e.ExpressionKind == DbExpressionKind.UnaryMinus)
      {
        result.Append("-(");
        result.Append(e.Arguments[0].Accept<IStatementWriter>(this));
        result.Append(")");
        return result;
      }
      string op;
      switch (e.ExpressionKind)
      {
        case DbExpressionKind.Plus: op = " + "; break;
        case DbExpressionKind.Minus: op = " - "; break;
        case DbExpressionKind.Multiply: op = " * "; break;
        case DbExpressionKind.Divide: op = " / "; break;
        case DbExpressionKind.Modulo: op = " % "; break;
        default:
          throw new NotSupportedException(string.Format("The operator '{0}' is not supported.", e.ExpressionKind));
      }
      result.Append("(");
      // Each operand is visited together with the trimmed operator and the other operand, so a
      // dialect override can choose a form per operand; the base version writes only the operand.
      result.Append(VisitArgumentOfArithmeticExpression(op.Trim(), e.Arguments[0], e.Arguments[1]));
      result.Append(op);
      result.Append(VisitArgumentOfArithmeticExpression(op.Trim(), e.Arguments[1], e.Arguments[0]));
      result.Append(")");
      return result;
    }

    /// <summary>
    /// One operand of an arithmetic operator; the other operand is passed for its type.
    /// </summary>
    protected virtual SqlBuilder VisitArgumentOfArithmeticExpression(string metadataName, EntityExpression textArgument, EntityExpression metadataArgument)
    {
      // The base version ignores the operator and the other operand.
      return BuildArithmeticArgument(metadataName, textArgument, metadataArgument);
    }

    protected SqlBuilder BuildArithmeticArgument(string metadataName, EntityExpression textArgument, EntityExpression metadataArgument)
    {
      SqlBuilder result = CreateResultExpression();
      result.Append(textArgument.Accept<IStatementWriter>(this));
      return result;
    }

    public virtual IStatementWriter Visit(CaseExpression e)
    {
      // When and Then are paired by index, e.g. "CASE WHEN c.A THEN 1 ELSE 0 END". An Else that is
      // null or a NullExpression is left out, since a CASE without ELSE already gives NULL.
      SqlBuilder result = CreateResultExpression();
      result.Append("CASE");
      for (int i = 0; i < e.When.Count; i++)
      {
        result.Append(" WHEN ");
        result.Append(e.When[i].Accept<IStatementWriter>(this));
        result.Append(" THEN ");
        result.Append(e.Then[i].Accept<IStatementWriter>(this));
      }
      if (e.Else != null && !(e.Else is NullExpression))
      {
        result.Append(" ELSE ");
        result.Append(e.Else.Accept<IStatementWriter>(this));
      }
      result.Append(" END");
      return result;
    }

    public virtual IStatementWriter Visit(FunctionExpression e)
    {
      // A store function is written schema-qualified when a schema is given, with a built-in name
      // left unquoted, and a niladic one without parentheses. Every other function goes to the
      // dialect's function translator.
      StoreFunctionCall store = e as StoreFunctionCall;
      if (store != null)
      {
        SqlBuilder result = CreateResultExpression();
        if (!string.IsNullOrEmpty(store.Schema))
        {
          result.Append(QuoteIdentifier(store.Schema));
          result.Append(".");
        }
        result.Append(store.IsBuiltIn ? store.Label() : QuoteIdentifier(store.Label()));
        if (store.IsNiladic)
          return result;
        result.Append("(");
        string separator = "";
        foreach (EntityExpression argument in store.Children())
        {
          result.Append(separator);
          result.Append(argument.Accept<IStatementWriter>(this));
          separator = ", ";
        }
        result.Append(")");
        return result;
      }
      return FunctionTranslator.Translate(e);
    }

    public virtual IStatementWriter Visit(SkipTakeExpression e)
    {
      throw new NotSupportedException("Skip/Take expressions are not supported.");
    }

    public IStatementWriter VisitOther(EntityExpression e)
    {
      throw new NotSupportedException(string.Format("The expression '{0}' is not supported.", e.ExpressionKind));
    }

    #endregion

    #region Writing helpers

    /// <summary>
    /// The quoted (schema-qualified) name of a table.
    /// </summary>
    internal string GetQuotedTableName(ScanExpression table)
    {
      // With no schema, only the quoted table name; otherwise "schema"."table", each part quoted
      // separately.
      if (string.IsNullOrEmpty(table.SchemaName))
        return QuoteIdentifier(table.TableName);
      return QuoteIdentifier(table.SchemaName) + "." + QuoteIdentifier(table.TableName);
    }

    /// <summary>
    /// The value cast to the store type of the node, e.g. CAST(NULL AS VARCHAR(20)).
    /// </summary>
    protected void AppendExpression(SqlBuilder builder, object value, ColumnInfo type)
    {
      // No cast is written when there is no type, when the type's kind is Default, or when the
      // mapping gives no store type name.
      string typeName = type == null || type.PrimitiveTypeKind == PrimitiveTypeKind.Default ? null : GetTypeMapping().GetStoreTypeName(type);
      if (typeName == null)
      {
        builder.Append(value);
        return;
      }
      builder.Append("CAST(");
      builder.Append(value);
      builder.Append(" AS ");
      builder.Append(typeName);
      builder.Append(")");
    }

    /// <summary>
    /// A literal in the form the server reads as the node's type.
    /// </summary>
    protected virtual void AppendCast(SqlBuilder builder, object value, ColumnInfo column)
    {
      // The base version writes the value with no cast.
      AppendValue(builder, value);
    }

    protected void AppendValue(SqlBuilder builder, object value)
    {
      builder.Append(value);
    }

    /// <summary>
    /// True when the expression must be put in parentheses where a single value is expected.
    /// </summary>
    protected bool WrapNeededForResultColumn(EntityExpression expression)
    {
      // Constants, parameters, properties and null count as single terms; any other expression,
      // e.g. an arithmetic one, needs parentheses.
      return !expression.In(DbExpressionKind.Constant, DbExpressionKind.ParameterReference, DbExpressionKind.Property, DbExpressionKind.Null);
    }

    /// <summary>
    /// An identifier quoted by the dialect's quoting strategy; one longer than the server allows is
    /// remembered so that it can be replaced by an alias.
    /// </summary>
    internal string QuoteIdentifier(string name)
    {
      // The unquoted name is measured against MaxNameLength, and each long name is recorded once:
      // with a limit of 30, a 31-character name is added on its first use only.
      if (name.Length > MaxNameLength && !longIdentifiers.Contains(name))
        longIdentifiers.Add(name);
      // The quoting strategy is requested again for every identifier.
      return GetQuotingStrategy().QuoteIdentifier(name);
    }

    #endregion
  }

  /// <summary>
  /// Store type names of the provider's types.
  /// </summary>
  internal abstract class TypeMappingBase
  {
    /// <summary>
    /// The store type name (with length/precision) of a typed node; null when none applies.
    /// </summary>
    public abstract string GetStoreTypeName(ColumnInfo type);
  }
}
