/*
 * Turns entity expression trees into DB2 SQL text by overriding parts of a shared generator. Nodes
 * arrive through the visitor overloads. Each override either writes SQL into a SqlBuilder,
 * reshapes a SelectStatement (wrapping it in an outer SELECT when a clause cannot be added in
 * place), or throws NotSupportedException when the connected server's type and major version lack
 * the feature. Server details come from the Db2VersionInfo given to the constructor and are read
 * back through Connection. Literal formatting, quoting, type mappings and function translation
 * come from DB2-specific factory overrides.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
	internal partial class Db2SqlGenerator : ExpressionContext
	{
		static Db2SqlGenerator instance;
		List<ParameterReferenceExpression> parameters;

		public Db2SqlGenerator(Db2VersionInfo versionInfo) :
			base(versionInfo) {
		}

		/// <summary>
		/// The generator is built on first access, with the default version info for DB2 for LUW,
		/// and reused after that.
		/// </summary>
		internal static Db2SqlGenerator Instance {
			get {
				if (instance == null)
					instance = new Db2SqlGenerator(Db2ServerVersions.Default.Create("DB2 for LUW"));
				return instance;
			}
		}

		protected override SelectStatement VisitQueryTree(QueryCommandTree tree, out List<ColumnInfo> columns) {
			return base.VisitQueryTree(tree, out columns);
		}

		public override IStatementWriter Visit(ParameterReferenceExpression e) {
			SqlBuilder result = CreateResultExpression();
			string parameterName = e.ParameterName;
			result.Append(string.Concat("@", parameterName));
			return result;
		}

		/// <summary>
		/// The symbol is added unless it is already the first extent, so the head source is not
		/// listed twice. Each added symbol is written after a space and recorded in allExtentNames.
		/// The variable is bound only when addToSymbolTable is true, whether or not the extent was
		/// added.
		/// </summary>
		protected override void AddFromSymbolCore(SelectStatement selectStatement, string inputVarName, Symbol fromSymbol, bool addToSymbolTable) {
			if (selectStatement.FromExtents.Count == 0 || fromSymbol != selectStatement.FromExtents[0]) {
				selectStatement.FromExtents.Add(fromSymbol);
				selectStatement.From.Append(" ");
				selectStatement.From.Append(fromSymbol);
				allExtentNames[fromSymbol.Name] = 0;
			}
			if (addToSymbolTable)
				symbolTable.SetVariable(inputVarName, fromSymbol);
		}

		protected override IStatementWriter VisitNewInstance(NewInstanceExpression e) {
			SqlBuilder result;
			string separator;
			// A single Element initializer becomes its argument's SELECT. If that statement cannot
			// take an Element as it stands, it is wrapped in a new SELECT whose source is named
			// element, without binding that name.
			if (e.Initializers.Count == 1 && e.Initializers[0].Expression.ExpressionKind == DbExpressionKind.Element) {
				ElementExpression element = e.Initializers[0].Expression as ElementExpression;
				SelectStatement statement = this.VisitExpressionEnsureSqlStatement(element.Argument);
				if (!this.IsCompatible(statement, DbExpressionKind.Element)) {
					Symbol fromSymbol;
					statement = this.CreateNewSelectStatement(statement, "element", element.Argument, out fromSymbol);
					this.AddFromSymbol(statement, "element", fromSymbol, false);
				}
				return statement;
			}
			result = CreateResultExpression();
			if (e.Initializers.Count == 0)
				throw new NotSupportedException("Unexpected empty collection.");
			separator = "";
			// Each initializer becomes its own SELECT from SYSIBM.SYSDUMMY1, and the SELECTs are
			// joined with UNION ALL. For two values the output is
			// " SELECT a AS X FROM SYSIBM.SYSDUMMY1 UNION ALL  SELECT b AS X FROM SYSIBM.SYSDUMMY1".
			foreach (ColumnInitializer initializer in e.Initializers) {
				result.Append(separator);
				result.Append(" SELECT ");
				result.Append(initializer.Expression.Accept<IStatementWriter>(this));
				// Typed initializers are aliased X so the UNION ALL branches share one column
				// name; other initializer kinds are written without an alias.
				if (initializer.Expression is TypedExpression)
					result.Append(" AS X");
				result.Append(" FROM SYSIBM.SYSDUMMY1");
				separator = " UNION ALL ";
			}
			return result;
		}

		/// <summary>
		/// This overload always throws: outer and cross apply get a NotSupportedException naming
		/// the kind, and any other kind gets an ArgumentException.
		/// </summary>
		public override IStatementWriter Visit(BinaryExpression2 e) {
			string applyKind;
			if (e.ExpressionKind == DbExpressionKind.OuterApply)
				applyKind = "OUTER APPLY";
			else if (e.ExpressionKind == DbExpressionKind.CrossApply)
				applyKind = "CROSS APPLY";
			else
				throw new ArgumentException();
			throw new NotSupportedException(String.Format("{0} is not supported by DB2.", applyKind));
		}

		public override IStatementWriter Visit(ArithmeticExpression e) {
			// Modulo is written as the MOD function, so a % b becomes MOD(a<separator>b), with the
			// separator taken from EntityProviderConfig. Other arithmetic kinds fall back to
			// DefaultVisit.
			if (e.ExpressionKind == DbExpressionKind.Modulo) {
				SqlBuilder result = CreateResultExpression();
				result.Append("MOD(");
				result.Append(e.Arguments[0].Accept<IStatementWriter>(this));
				result.Append(EntityProviderConfig.Current.ArgumentSeparator);
				result.Append(e.Arguments[1].Accept<IStatementWriter>(this));
				result.Append(")");
				return result;
			}
			return base.DefaultVisit(e);
		}

		protected override SqlBuilder VisitArgumentOfArithmeticExpression(string metadataName, EntityExpression textArgument, EntityExpression metadataArgument) {
			return base.BuildArithmeticArgument(metadataName, textArgument, metadataArgument);
		}

		public override IStatementWriter Visit(LimitExpression e) {
			// Row limiting is refused on Sequence servers below major version 9 and on Identity
			// servers below version 6; the same check guards Skip.
			if ((this.Connection.ServerType == Db2TargetKind.Sequence && this.Connection.Version.Major < 9) ||
				(this.Connection.ServerType == Db2TargetKind.Identity && this.Connection.Version.Major < 6))
				throw new NotSupportedException("Limit/Top/Take expressions are not supported by the connected DB2 server.");
			Db2SelectStatement statement = (Db2SelectStatement)this.VisitExpressionEnsureSqlStatement(e.Argument, false);
			Symbol fromSymbol;
			IStatementWriter limit;
			// A statement that already has a select list or DISTINCT is wrapped in an outer SELECT
			// named top, so the limit applies to the finished result. The limit and the WithTies
			// flag go on the Top clause instead of into the text here.
			if (!statement.Select.IsEmpty || statement.IsDistinct) {
				Db2SelectStatement newStatement = (Db2SelectStatement)this.CreateNewSelectStatement(statement, "top", e.Argument, out fromSymbol);
				this.AddFromSymbol(newStatement, "top", fromSymbol, false);
				statement = newStatement;
			}
			limit = base.Visit(e.Limit);
			statement.Top.SetCount(limit);
			statement.Top.SetWithTies(e.WithTies);
			return statement;
		}

		public override IStatementWriter Visit(SkipSource e) {
			if ((this.Connection.ServerType == Db2TargetKind.Sequence && this.Connection.Version.Major < 9) ||
				(this.Connection.ServerType == Db2TargetKind.Identity && this.Connection.Version.Major < 6))
				throw new NotSupportedException("Skip expression is not supported by the connected DB2 server.");
			SelectStatement selectStatement = (SelectStatement)base.Visit(e);
			// The skip count is taken out of the inner statement and cleared so it is not written
			// there. It comes back below as a row-number filter in the wrapping SELECT.
			IStatementWriter count = selectStatement.Skip;
			selectStatement.Skip = null;
			Symbol fromSymbol;
			SelectStatement result = this.CreateNewSelectStatement(selectStatement, e.Input.VariableName, e, out fromSymbol);
			// The inner select gains a row-number column, aliased as the quoted row_number. It is
			// ROWNUM when there is no sort order, otherwise row_number() OVER the inner ORDER BY.
			if (e.SortOrder.Count == 0)
				selectStatement.Select.Append(", ROWNUM");
			else {
				selectStatement.Select.Append(", row_number() OVER (ORDER BY ");
				selectStatement.Select.Append(selectStatement.OrderBy);
				selectStatement.Select.Append(")");
			}
			selectStatement.Select.Append(" AS " + QuoteIdentifier("row_number"));
			// The input variable is rebound to the wrapper's symbol only inside a pushed scope, so
			// the sort keys below resolve against the wrapper. PopScope then drops the binding.
			symbolTable.PushScope();
			this.AddFromSymbol(result, e.Input.VariableName, fromSymbol, true);
			// Keeps the rows numbered above the skip count; skipping 10 leaves rows 11 onward.
			result.Where.Append(fromSymbol);
			result.Where.Append("." + QuoteIdentifier("row_number") + " > ");
			result.Where.Append(count);
			string separator = "";
			// The original sort keys are reapplied to the outer SELECT so the result stays ordered
			// after wrapping.
			foreach (SortKey key in e.SortOrder) {
				result.OrderBy.Append(separator);
				result.OrderBy.Append(key.Expression.Accept<IStatementWriter>(this));
				result.OrderBy.Append(key.Ascending ? " ASC" : " DESC");
				separator = ", ";
			}
			symbolTable.PopScope();
			return result;
		}

		public override IStatementWriter Visit(SkipTakeExpression e) {
			// The source is translated first, then an upper bound on ROWNUM is joined to its
			// Result with AND; a take of 5 adds AND ROWNUM <= 5. The limit is put in parentheses
			// when WrapNeededForResultColumn says so.
			SelectStatement selectExpression = (SelectStatement)((IResultVisitor<IStatementWriter>)this).Visit(e.GetSource());
			selectExpression.Result.Append(" AND ROWNUM <= ");
			bool wrapNeeded = this.WrapNeededForResultColumn(e.GetWindow().Limit);
			if (wrapNeeded)
				selectExpression.Result.Append("(");
			selectExpression.Result.Append(base.Visit(e.GetWindow().Limit));
			if (wrapNeeded)
				selectExpression.Result.Append(")");
			return selectExpression;
		}

		public override IStatementWriter Visit(NullExpression e) {
			SqlBuilder result = CreateResultExpression();
			// A String null with ValueLength 26 is written as bare NULL. Every other null goes
			// through AppendExpression, which also receives the node itself.
			if (e.TypeKind == PrimitiveTypeKind.String && e.ValueLength == 26)
				result.Append("NULL");
			else
				AppendExpression(result, "NULL", e);
			return result;
		}

		public override IStatementWriter Visit(CastExpression e) {
			SqlBuilder result = CreateResultExpression();
			AppendExpression(result, e.GetOperand().Accept<IStatementWriter>(this), e);
			return result;
		}

		public override IStatementWriter Visit(IntersectExpression e) {
			// INTERSECT and EXCEPT are refused on Sequence servers below major version 9, and
			// CROSS JOIN below version 10; the Identity server type is not checked for these.
			if (this.Connection.ServerType == Db2TargetKind.Sequence && this.Connection.Version.Major < 9)
				throw new NotSupportedException("INTERSECT is not supported by the connected DB2 database.");
			return base.DefaultVisit(e);
		}

		public override IStatementWriter Visit(ExceptExpression e) {
			if (this.Connection.ServerType == Db2TargetKind.Sequence && this.Connection.Version.Major < 9)
				throw new NotSupportedException("EXCEPT is not supported by the connected DB2 database.");
			return base.DefaultVisit(e);
		}

		public override IStatementWriter Visit(CrossJoinExpression e) {
			if (this.Connection.ServerType == Db2TargetKind.Sequence && this.Connection.Version.Major < 10)
				throw new NotSupportedException("CROSS JOIN is not supported by the connected DB2 database.");
			return base.DefaultVisit(e);
		}

		protected override void AppendLike(SqlBuilder builder, LikeExpression e) {
			// An escape value whose type is VarGraphic, Graphic, DbClob, Clob or code 0 has its
			// DatabaseSpecificType set to 13 before the base class writes the LIKE. The change is
			// made on the escape node itself, so it persists after this call.
			ColumnInfo escape = e.GetEscape() as ColumnInfo;
			if (escape != null) {
				DB2EntityDbType dbType = (DB2EntityDbType)escape.DatabaseSpecificType;
				if (dbType == DB2EntityDbType.VarGraphic || dbType == DB2EntityDbType.Graphic || dbType == DB2EntityDbType.DbClob || dbType == DB2EntityDbType.Clob || (int)dbType == 0)
					escape.DatabaseSpecificType = 13;
			}
			base.AppendLike(builder, e);
		}

		internal List<ParameterReferenceExpression> Parameters {
			get {
				return parameters;
			}
			set {
				parameters = value;
			}
		}

		/// <summary>
		/// Visit(LimitExpression) casts statements to Db2SelectStatement, the type this override
		/// returns.
		/// </summary>
		protected override SelectStatement CreateSelectStatement() {
			return new Db2SelectStatement(this);
		}

		protected override void AppendCast(SqlBuilder builder, object value, ColumnInfo column) {
			string typeName = null;
			// Binary and String values are written without a CAST. Other kinds map to a DB2 type
			// name, written in upper case: an Int32 becomes CAST(value AS INTEGER), while Byte,
			// SByte, Int16 and Boolean all become SMALLINT.
			switch (column.PrimitiveTypeKind) {
				case PrimitiveTypeKind.Binary:
					this.AppendValue(builder, value);
					return;
				case PrimitiveTypeKind.String:
					this.AppendValue(builder, value);
					return;
				case PrimitiveTypeKind.Time:
					typeName = "time";
					break;
				case PrimitiveTypeKind.DateTime:
					typeName = "timestamp";
					break;
				case PrimitiveTypeKind.DateTimeOffset:
					// DateTimeOffset is cast only when Connection.HasMerge is true; otherwise it
					// throws.
					if (!this.Connection.HasMerge)
						throw new NotSupportedException("DateTimeOffset is not supported by the connected DB2 server.");
					typeName = "timestamp with time zone";
					break;
				case PrimitiveTypeKind.Single:
					typeName = "real";
					break;
				case PrimitiveTypeKind.Double:
					typeName = "float";
					break;
				case PrimitiveTypeKind.Decimal:
					typeName = "decfloat";
					break;
				case PrimitiveTypeKind.Byte:
				case PrimitiveTypeKind.SByte:
				case PrimitiveTypeKind.Int16:
					typeName = "smallint";
					break;
				case PrimitiveTypeKind.Int32:
					typeName = "integer";
					break;
				case PrimitiveTypeKind.Int64:
					typeName = "bigint";
					break;
				case PrimitiveTypeKind.Boolean:
					typeName = "smallint";
					break;
				case PrimitiveTypeKind.Guid:
					// The Guid cast target depends on HasSequences: BINARY(16) when it is true,
					// CHAR(16) FOR BIT DATA otherwise.
					if (this.Connection.HasSequences)
						typeName = "BINARY(16)";
					else
						typeName = "CHAR(16) FOR BIT DATA";
					break;
				default:
					throw new NotSupportedException(String.Format("Casting to '{0}' is not supported.", column.PrimitiveTypeKind));
			}
			builder.Append("CAST(");
			this.AppendValue(builder, value);
			builder.Append(" AS ");
			builder.Append(typeName.ToUpperInvariant());
			builder.Append(")");
		}

		protected override FunctionTranslatorBase CreateFunctionTranslator() {
			return new Db2CanonicalFunctionTranslator(this);
		}

		protected override LiteralFormatter CreateLiteralFormatter() {
			return new Db2LiteralFormatter(this.Connection);
		}

		protected override QuotingStrategy GetQuotingStrategy() {
			return Db2QuotingStrategy.Instance;
		}

		protected override TypeMappingBase GetTypeMapping() {
			return global::Devart.Data.DB2.Db2EntityTypeMappings.Default;
		}

		public override int MaxNameLength {
			get {
				return 128;
			}
		}

		/// <summary>
		/// ServerInfo is cast here, so this throws InvalidCastException if the base holds a version
		/// object of another type.
		/// </summary>
		internal Db2VersionInfo Connection {
			get {
				return (Db2VersionInfo)this.ServerInfo;
			}
		}

		internal Db2LiteralFormatter Factory {
			get {
				return (Db2LiteralFormatter)this.Formatter;
			}
		}
	}
}
