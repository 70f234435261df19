/*
 * Defines the node classes of the SQL expression tree, plus AliasedExpression, which renders an
 * expression followed by an optional alias. Each DbExpression subclass stores its children in
 * properties and joins three dispatch schemes. Visit calls a method on ExpressionVisitor2,
 * Accept<T> calls a method on ExpressionVisitor<T> and returns its result, and Transform hands the
 * node to an ExpressionRewriter. The two visitor types use different method names for the same
 * node, so a new node type needs a matching method on both. AliasedExpression renders its parts
 * into one reusable scratch writer, then decides from the rendered text whether to append AS and
 * the alias.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
	#region AliasedExpression

	/// <summary>
	/// Represents SQL expression "<expr> AS <alias>"
	/// </summary>
	internal class AliasedExpression : SqlFragment
	{
		/// <summary>
		/// Scratch buffer and the writer over it. CleanWriter creates both on first render, then
		/// clears and reuses them, so an instance keeps one buffer for its lifetime.
		/// </summary>
		private StringBuilder _buffer;
		private ServerVersionKind _textWriter;
		private SqlFragment _expression;
		/// <summary>
		/// Holds either a string or a SqlFragment; any other type makes GetAliasText throw
		/// InvalidOperationException.
		/// </summary>
		private object _alias;

		public AliasedExpression()
		{
		}

		/// <summary>
		/// Gets or sets the aliased <see cref="SqlFragment"/>.
		/// </summary>
		public SqlFragment Expression
		{
			get { return this._expression; }
			set { this._expression = value; }
		}

		/// <summary>
		/// Gets or sets alias as string, or <see cref="SqlFragment"/> that builds alias.
		/// </summary>
		public object Alias
		{
			get { return this._alias; }
			set { this._alias = value; }
		}

		/// <summary>
		/// The expression is rendered first, so a null Expression throws before anything reaches
		/// the writer. A null Alias, or one that renders empty, leaves just the expression text.
		/// </summary>
		public void Write(ServerVersionKind writer, SqlContext context)
		{
			string text = this.GetExpressionText(context);
			writer.Write(text);
			if (this.Alias == null)
				return;

			string alias = this.GetAliasText(context);
			if (String.IsNullOrEmpty(alias))
				return;

			// No AS is written when the text already ends with the alias behind a single qualifier
			if (text.EndsWith(alias))
			{
				// When the text equals the alias (for example text and alias both Name), no AS is
				// written at all. Longer text is checked for a dot directly before the alias.
				if (text.Length > alias.Length)
				{
					// For text t.Name and alias Name: dotIndex = 6 - 4 - 1 = 1, text[1] is '.',
					// and the scan to its left finds no other dot, so nothing more is written. For
					// s.t.Name the scan finds the dot at index 1 and " AS Name" is appended. For
					// tName, text[0] is not a dot, giving tName AS Name.
					int dotIndex = text.Length - alias.Length - 1;
					if (text[dotIndex] == '.')
					{
						bool singleQualifier = true;
						int i = dotIndex - 1;
						while (i >= 0)
						{
							if (text[i--] == '.')
							{
								singleQualifier = false;
								break;
							}
						}
						if (singleQualifier)
							return;
					}
				}
				else
					return;
			}

			// Reached when the alias is not a suffix of the text, or when that suffix sits behind
			// a multi-part qualifier.
			writer.Write(" AS ");
			writer.Write(alias);
		}

		private string GetExpressionText(SqlContext context)
		{
			if (this.Expression == null)
				throw new ArgumentNullException("Expression");

			return this.Render(this.Expression, context);
		}

		private string GetAliasText(SqlContext context)
		{
			if (this.Alias == null)
				throw new ArgumentNullException("Alias");

			// A string alias is used verbatim; a SqlFragment alias is rendered through the same
			// scratch writer as the expression.
			if (this.Alias is string)
				return (string)this.Alias;
			if (this.Alias is SqlFragment)
				return this.Render((SqlFragment)this.Alias, context);

			throw new InvalidOperationException(
				String.Format("Unexpected alias type '{0}'.", this.Alias.GetType().FullName));
		}

		private string Render(SqlFragment fragment, SqlContext context)
		{
			// Each Render clears the shared buffer, so GetExpressionText and GetAliasText each
			// take the writer's text before the next render starts.
			ServerVersionKind writer = this.CleanWriter;
			fragment.Write(writer, context);
			return writer.ToString();
		}

		private ServerVersionKind CleanWriter
		{
			get
			{
				// The buffer starts with capacity 64 and grows as needed.
				// StringBuilderHelper.Clear empties it before each reuse.
				if (this._textWriter == null)
				{
					this._buffer = new StringBuilder(64);
					this._textWriter = new ServerVersionKind(this._buffer);
				}
				else
					StringBuilderHelper.Clear(this._buffer);
				return this._textWriter;
			}
		}
	}

	#endregion

	#region SubqueryExpression

	internal class SubqueryExpression : BinaryExpression3
	{
		/// <summary>
		/// Query is not a constructor parameter, so it stays null until assigned.
		/// </summary>
		private SetClauseList _query;

		/// <summary>
		/// Always built with kind Subquery; the resolver follows its Left operand.
		/// </summary>
		public SubqueryExpression(DbExpression left, DbExpression right)
			: base(ExpressionKind2.Subquery, left, right)
		{
		}

		public SetClauseList Query
		{
			get { return this._query; }
			set { this._query = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitModuloExpression(this);
		}

		/// <summary>
		/// Accept returns whatever the visitor's VisitDa produces; for ExpressionResolver, that is
		/// the result of resolving Left.
		/// </summary>
		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitDa(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region SelectExpression

	/// <summary>
	/// Represents a SELECT statement
	/// </summary>
	internal class SelectExpression : DbExpression
	{
		private JoinDescriptor _source;
		private List<ExpressionBinding> _columns;
		private List<NamedExpressionList> _clauses;
		private DbExpression _filter;

		/// <summary>
		/// Source, Columns and Clauses come from the constructor. Columns and Clauses cannot be
		/// replaced afterwards, but the lists themselves stay mutable. Filter starts null.
		/// </summary>
		public SelectExpression(JoinDescriptor source, List<ExpressionBinding> columns, List<NamedExpressionList> clauses)
			: base(ExpressionKind2.Select)
		{
			this.Source = source;
			this.Columns = columns;
			this.Clauses = clauses;
		}

		public JoinDescriptor Source
		{
			get { return this._source; }
			set { this._source = value; }
		}

		public List<ExpressionBinding> Columns
		{
			get { return this._columns; }
			private set { this._columns = value; }
		}

		public List<NamedExpressionList> Clauses
		{
			get { return this._clauses; }
			private set { this._clauses = value; }
		}

		public DbExpression Filter
		{
			get { return this._filter; }
			set { this._filter = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitSelectExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitD7(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region NamedExpressionList

	internal abstract class NamedExpressionList
	{
		/// <summary>
		/// The constructor takes a List, but the settable property is typed IList, so any IList
		/// implementation can be assigned later. Name starts null.
		/// </summary>
		private IList<DbExpression> _items;
		private string _name;

		internal NamedExpressionList(List<DbExpression> items)
		{
			this.Items = items;
		}

		public IList<DbExpression> Items
		{
			get { return this._items; }
			set { this._items = value; }
		}

		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}
	}

	#endregion

	#region SortClause

	/// <summary>
	/// Represents an ORDER BY clause
	/// </summary>
	internal class SortClause : NamedExpressionList
	{
		private bool _descending;
		private FunctionExpression _key;

		/// <summary>
		/// Stores the items through the base class, then Key and Descending, both of which remain
		/// settable.
		/// </summary>
		internal SortClause(List<DbExpression> items, FunctionExpression key, bool descending)
			: base(items)
		{
			this.Key = key;
			this.Descending = descending;
		}

		public bool Descending
		{
			get { return this._descending; }
			set { this._descending = value; }
		}

		public FunctionExpression Key
		{
			get { return this._key; }
			set { this._key = value; }
		}
	}

	#endregion

	#region ColumnGroup

	/// <summary>
	/// Adds nothing to NamedExpressionList; JoinDescriptor uses it as the type of its Condition.
	/// </summary>
	internal class ColumnGroup : NamedExpressionList
	{
		internal ColumnGroup(List<DbExpression> items)
			: base(items)
		{
		}
	}

	#endregion

	#region FunctionCall

	internal class FunctionCall : DbExpression
	{
		private ExpressionBinding _target;
		private List<WhenClause> _arguments;

		/// <summary>
		/// Arguments can be read but not replaced after construction; the resolver gives null for
		/// this node.
		/// </summary>
		public FunctionCall(ExpressionBinding target, List<WhenClause> arguments)
			: base(ExpressionKind2.FunctionCall)
		{
			this.Target = target;
			this.Arguments = arguments;
		}

		public ExpressionBinding Target
		{
			get { return this._target; }
			set { this._target = value; }
		}

		public List<WhenClause> Arguments
		{
			get { return this._arguments; }
			private set { this._arguments = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitExpressionSequence(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitA7(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region FieldAssignment

	internal class FieldAssignment : DbExpression
	{
		private ExpressionBinding _field;
		private DbExpression _value;
		private bool _isNew;

		/// <summary>
		/// IsNew is not a constructor parameter and stays false until set.
		/// </summary>
		public FieldAssignment(ExpressionBinding field, DbExpression value)
			: base(ExpressionKind2.FieldAssignment)
		{
			this.Field = field;
			this.Value = value;
		}

		public ExpressionBinding Field
		{
			get { return this._field; }
			set { this._field = value; }
		}

		public DbExpression Value
		{
			get { return this._value; }
			set { this._value = value; }
		}

		public bool IsNew
		{
			get { return this._isNew; }
			set { this._isNew = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitApplyExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAm(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region NegateNode

	internal class NegateNode : SingleOperandExpression
	{
		public NegateNode(DbExpression operand)
			: base(ExpressionKind2.Negate, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitLengthExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAv(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region CaseExpression

	/// <summary>
	/// Represents a CASE expression
	/// </summary>
	internal class CaseExpression : DbExpression
	{
		private List<DbExpression> _whenClauses;
		private List<DbExpression> _thenClauses;
		private DbExpression _elseExpression;

		/// <summary>
		/// The three parts are stored as given, with no check on list lengths. ElseExpression may
		/// be null, since the resolver tests for that before use.
		/// </summary>
		public CaseExpression(List<DbExpression> whenClauses, List<DbExpression> thenClauses, DbExpression elseExpression)
			: base(ExpressionKind2.Case)
		{
			this.WhenClauses = whenClauses;
			this.ThenClauses = thenClauses;
			this.ElseExpression = elseExpression;
		}

		public List<DbExpression> WhenClauses
		{
			get { return this._whenClauses; }
			private set { this._whenClauses = value; }
		}

		public List<DbExpression> ThenClauses
		{
			get { return this._thenClauses; }
			private set { this._thenClauses = value; }
		}

		public DbExpression ElseExpression
		{
			get { return this._elseExpression; }
			set { this._elseExpression = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitCaseExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAw(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region JoinDescriptor

	internal class JoinDescriptor
	{
		private DbExpression _source;
		private ParameterReference _leftKey;
		private ParameterReference _rightKey;
		private ColumnGroup _condition;

		/// <summary>
		/// The constructor takes rightKey before leftKey, the reverse of the property order, so
		/// argument positions must be matched with care.
		/// </summary>
		public JoinDescriptor(DbExpression source, ParameterReference rightKey, ParameterReference leftKey, ColumnGroup condition)
		{
			this.Source = source;
			this.RightKey = rightKey;
			this.LeftKey = leftKey;
			this.Condition = condition;
		}

		public DbExpression Source
		{
			get { return this._source; }
			set { this._source = value; }
		}

		public ParameterReference LeftKey
		{
			get { return this._leftKey; }
			set { this._leftKey = value; }
		}

		public ParameterReference RightKey
		{
			get { return this._rightKey; }
			set { this._rightKey = value; }
		}

		public ColumnGroup Condition
		{
			get { return this._condition; }
			set { this._condition = value; }
		}

		/// <summary>
		/// LeftName and RightName read through the keys, so they require LeftKey and RightKey to be
		/// set; a null key throws NullReferenceException.
		/// </summary>
		public string LeftName
		{
			get { return this.LeftKey.Name; }
		}

		public string RightName
		{
			get { return this.RightKey.Name; }
		}
	}

	#endregion

	#region CountNode

	/// <summary>
	/// The resolver gives null for CountNode instead of following its operand, unlike most
	/// single-operand nodes here.
	/// </summary>
	internal class CountNode : SingleOperandExpression
	{
		public CountNode(DbExpression operand)
			: base(ExpressionKind2.Count, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitAbsExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAb(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region JoinExpression

	/// <summary>
	/// Represents a join of two inputs on a condition
	/// </summary>
	internal class JoinExpression : DbExpression
	{
		private ExpressionBinding _left;
		private ExpressionBinding _right;
		private DbExpression _condition;

		/// <summary>
		/// The caller supplies the kind, so one class covers several join kinds; the resolver gives
		/// null for it.
		/// </summary>
		public JoinExpression(ExpressionKind2 kind, ExpressionBinding left, ExpressionBinding right, DbExpression condition)
			: base(kind)
		{
			this.Left = left;
			this.Right = right;
			this.Condition = condition;
		}

		public ExpressionBinding Left
		{
			get { return this._left; }
			set { this._left = value; }
		}

		public ExpressionBinding Right
		{
			get { return this._right; }
			set { this._right = value; }
		}

		public DbExpression Condition
		{
			get { return this._condition; }
			set { this._condition = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitInsertExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitCq(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region SourceJoin

	internal class SourceJoin : SqlFragment
	{
		/// <summary>
		/// Both sources are public fields rather than properties and can be reassigned directly.
		/// </summary>
		public QueryNode leftSource;
		public QueryNode rightSource;

		/// <summary>
		/// As in JoinDescriptor, the right source comes first among the parameters.
		/// </summary>
		public SourceJoin(QueryNode right, QueryNode left)
		{
			this.rightSource = right;
			this.leftSource = left;
		}

		public void Write(ServerVersionKind writer, SqlContext context)
		{
		}
	}

	#endregion

	#region AssignmentExpression

	internal class AssignmentExpression : DbExpression
	{
		private ExpressionBinding _target;
		private DbExpression _value;

		/// <summary>
		/// The caller supplies the kind; the resolver follows Target's expression, not Value.
		/// </summary>
		public AssignmentExpression(ExpressionKind2 kind, ExpressionBinding target, DbExpression value)
			: base(kind)
		{
			this.Target = target;
			this.Value = value;
		}

		public ExpressionBinding Target
		{
			get { return this._target; }
			set { this._target = value; }
		}

		public DbExpression Value
		{
			get { return this._value; }
			set { this._value = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitUpdateExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitCw(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region UnaryOperation

	internal class UnaryOperation : SingleOperandExpression
	{
		/// <summary>
		/// UnaryOperation and ScalarNode take their kind from the caller, while the other
		/// single-operand nodes here fix theirs in the base call.
		/// </summary>
		public UnaryOperation(ExpressionKind2 kind, DbExpression operand)
			: base(kind, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitExistsExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitDz(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region DistinctNode

	internal class DistinctNode : SingleOperandExpression
	{
		public DistinctNode(DbExpression operand)
			: base(ExpressionKind2.Distinct, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitNegationExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitCl(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region ExistsNode

	internal class ExistsNode : SingleOperandExpression
	{
		/// <summary>
		/// ExistsNode and ExistsCheck are separate classes with kinds Exists and ExistsCheck; the
		/// resolver follows the operand of each.
		/// </summary>
		public ExistsNode(DbExpression operand)
			: base(ExpressionKind2.Exists, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitQueryExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitQ(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region ParenthesisNode

	internal class ParenthesisNode : DbExpression
	{
		private DbExpression _inner;

		/// <summary>
		/// The resolver gives null for this node rather than following Inner.
		/// </summary>
		public ParenthesisNode(DbExpression inner)
			: base(ExpressionKind2.Parenthesis)
		{
			this.Inner = inner;
		}

		public DbExpression Inner
		{
			get { return this._inner; }
			set { this._inner = value; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitDerivedTableExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitBt(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region NotNullNode

	internal class NotNullNode : SingleOperandExpression
	{
		/// <summary>
		/// NotNullNode is built with kind IsNotNull and IsNullNode with kind IsNull; the resolver
		/// passes through both to their operand.
		/// </summary>
		public NotNullNode(DbExpression operand)
			: base(ExpressionKind2.IsNotNull, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitCastExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitL(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region IsNullNode

	internal class IsNullNode : SingleOperandExpression
	{
		public IsNullNode(DbExpression operand)
			: base(ExpressionKind2.IsNull, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitUpperExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAh(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region ScalarNode

	internal class ScalarNode : SingleOperandExpression
	{
		public ScalarNode(ExpressionKind2 kind, DbExpression operand)
			: base(kind, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitReverseExpression(this);
		}

		/// <summary>
		/// In ExpressionResolver, ScalarNode resolves to null, whereas UnaryOperation follows its
		/// operand, even though both have caller-chosen kinds.
		/// </summary>
		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitAi(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region ExistsCheck

	internal class ExistsCheck : SingleOperandExpression
	{
		public ExistsCheck(DbExpression operand)
			: base(ExpressionKind2.ExistsCheck, operand)
		{
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitDistinctExpression(this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitE9(this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}

	#endregion

	#region ColumnReference

	/// <summary>
	/// Represents a column with its qualifier
	/// </summary>
	internal class ColumnReference : FunctionExpression, IEntityColumnInfo
	{
		/// <summary>
		/// Backing fields for the IEntityColumnInfo flags. All start false, except that the named
		/// constructor sets _isKey.
		/// </summary>
		private string _description;
		private bool _isNullable;
		private bool _isRequired;
		private bool _isReadOnly;
		private bool _isKey;

		private ColumnReference()
		{
		}

		/// <summary>
		/// Every named Create overload goes through this constructor, which marks the column as a
		/// key; only Create() leaves IsKey false.
		/// </summary>
		private ColumnReference(string description, string title, ObjectNameKind kind)
		{
			this.Description = description;
			this.Title = title;
			base.SetPrimitiveTypeKind(kind);
			this.IsKey = true;
		}

		public static ColumnReference Create()
		{
			return new ColumnReference();
		}

		public static ColumnReference Create(string description, string title, ObjectNameKind kind, Type type, bool flag)
		{
			return new ColumnReference(description, title, kind);
		}

		public static ColumnReference Create(string description, string title, ObjectNameKind kind, Type type)
		{
			return new ColumnReference(description, title, kind);
		}

		public static ColumnReference Create(string description, string title, ObjectNameKind kind)
		{
			return new ColumnReference(description, title, kind);
		}

		public string Description
		{
			get { return this._description; }
			set { this._description = value; }
		}

		/// <summary>
		/// The explicit IEntityColumnInfo setters forward to the public properties, so writes
		/// through the interface and through the properties reach the same fields.
		/// </summary>
		void IEntityColumnInfo.Description(string value)
		{
			this.Description = value;
		}

		public bool IsNullable
		{
			get { return this._isNullable; }
			set { this._isNullable = value; }
		}

		void IEntityColumnInfo.IsNullable(bool value)
		{
			this.IsNullable = value;
		}

		public bool IsRequired
		{
			get { return this._isRequired; }
			set { this._isRequired = value; }
		}

		void IEntityColumnInfo.IsRequired(bool value)
		{
			this.IsRequired = value;
		}

		public bool IsReadOnly
		{
			get { return this._isReadOnly; }
			set { this._isReadOnly = value; }
		}

		void IEntityColumnInfo.IsReadOnly(bool value)
		{
			this.IsReadOnly = value;
		}

		public bool IsKey
		{
			get { return this._isKey; }
			set { this._isKey = value; }
		}

		void IEntityColumnInfo.IsKey(bool value)
		{
			this.IsKey = value;
		}

		/// <summary>
		/// Gets the qualified name "<description>.<title>".
		/// </summary>
		public string Summary
		{
			// Joins Description and Title with a dot: Description t and Title Name give t.Name. A
			// null Description is concatenated as empty, giving .Name.
			get { return this.Description + "." + ((IEntityProperties)this).Title; }
		}

		public override void Visit(ExpressionVisitor2 visitor)
		{
			// The casts pick the FunctionExpression overloads, so visitors and rewriters treat a
			// ColumnReference like any other FunctionExpression. The resolver returns it as is.
			visitor.VisitFunctionExpression((FunctionExpression)this);
		}

		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitFunctionCall((FunctionExpression)this);
		}

		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite((FunctionExpression)this);
		}
	}

	#endregion
}
