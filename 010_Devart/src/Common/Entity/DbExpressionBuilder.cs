/*
 * Defines three expression-tree nodes used in building SQL: a set node that visitors treat as a
 * plain function expression while it also holds schema, table and default-value settings, a typed
 * reference to a named parameter, and a scan over a table that collects its own column references.
 * Each node takes part in double dispatch: Accept and Rewrite call the visitor or rewriter
 * overload that matches the node, so a new node kind needs matching visitor methods. State lives
 * only in per-instance fields that setters fill after construction. Nothing is validated, so names
 * that are never set stay null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
	#region SB: SqlBuilder Expressions

	/// <summary>
	/// Instances come only from Create, because the constructor is private. The IColumnSpec setters
	/// are implemented explicitly and forward to the public setters, so callers holding the
	/// interface and callers holding the class write the same fields.
	/// </summary>
	internal sealed class JoinedSetExpression : FunctionExpression, IColumnSpec, IChildExpressions, ColumnInfo
	{
		string _SchemaName;
		string _TableName;
		bool _HasDefault;
		string _DefaultValue;

		private JoinedSetExpression() {
		}

		public static JoinedSetExpression Create() {
			return new JoinedSetExpression();
		}

		public string SchemaName() {
			return _SchemaName;
		}

		public void SetSchema(string value) {
			_SchemaName = value;
		}

		void IColumnSpec.SetSchemaName(string value) {
			this.SetSchema(value);
		}

		public string TableName() {
			return _TableName;
		}

		public void SetLabel(string value) {
			_TableName = value;
		}

		void IColumnSpec.SetTableName(string value) {
			this.SetLabel(value);
		}

		public bool HasDefault() {
			return _HasDefault;
		}

		public void SetHasDefault(bool value) {
			_HasDefault = value;
		}

		public string DefaultValue() {
			return _DefaultValue;
		}

		public void SetSchemaName(string value) {
			_DefaultValue = value;
		}

		void IColumnSpec.SetDefaultValue(string value) {
			this.SetSchemaName(value);
		}

		/// <summary>
		/// Every child is cast to ParameterReferenceExpression lazily, so a child of any other type
		/// raises InvalidCastException when the sequence is enumerated, not when this method is
		/// called.
		/// </summary>
		public IEnumerable<ParameterReferenceExpression> ProjectedColumns() {
			return this.Children().Select(child => (ParameterReferenceExpression)child);
		}

		/// <summary>
		/// These overrides dispatch the node as a FunctionExpression, so visitors and rewriters see
		/// it through their function overloads rather than through an overload of its own.
		/// </summary>
		public override void Accept(ExpressionVisitor visitor) {
			visitor.VisitFunction(this);
		}

		public override TResultType Accept<TResultType>(IResultVisitor<TResultType> visitor) {
			return visitor.Visit((FunctionExpression)this);
		}

		public override EntityExpression Rewrite(IExpressionRewriter rewriter) {
			return rewriter.Visit((FunctionExpression)this);
		}
	}

	/// <summary>
	/// Parameter reference node. The shorter constructors fill in PrimitiveTypeKind.Default and
	/// DefaultSize.
	/// </summary>
	internal class ParameterReferenceExpression : TypedExpression
	{
		string _ParameterName;
		ConstraintKind _Mode;
		bool _IsReplaceable;
		bool _IsQuoted;

		public ParameterReferenceExpression(string parameterName) :
			this(parameterName, PrimitiveTypeKind.Default, DefaultSize) {
		}
		public ParameterReferenceExpression(string parameterName, PrimitiveTypeKind kind) :
			this(parameterName, kind, DefaultSize) {
		}
		public ParameterReferenceExpression(string parameterName, PrimitiveTypeKind kind, int capacity) :
			base(DbExpressionKind.ParameterReference, kind, capacity) {
			this.ParameterName = parameterName;
		}
		public string ParameterName {
			get {
				return _ParameterName;
			}
			set {
				_ParameterName = value;
			}
		}
		public ConstraintKind Mode {
			get {
				return _Mode;
			}
			set {
				_Mode = value;
			}
		}
		public bool IsReplaceable {
			get {
				return _IsReplaceable;
			}
			set {
				_IsReplaceable = value;
			}
		}
		public bool IsQuoted {
			get {
				return _IsQuoted;
			}
			set {
				_IsQuoted = value;
			}
		}

		/// <summary>
		/// Each of these overrides passes the node as its exact type, so every visitor and rewriter
		/// must provide a ParameterReferenceExpression overload.
		/// </summary>
		public override void Accept(ExpressionVisitor visitor) {
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(IResultVisitor<TResultType> visitor) {
			return visitor.Visit(this);
		}

		public override EntityExpression Rewrite(IExpressionRewriter rewriter) {
			return rewriter.Visit(this);
		}
	}

	/// <summary>
	/// A scan is built with at most a schema name; the table name and alias are set afterwards and
	/// stay null until then.
	/// </summary>
	internal class ScanExpression : EntityExpression
	{
		string _SchemaName;
		string _TableName;
		string _Alias;
		List<PropertyExpression> _Columns;

		public ScanExpression() :
			this(null) {
		}
		public ScanExpression(string schemaName) :
			base(DbExpressionKind.Scan) {
			this.SchemaName = schemaName;
		}
		public string SchemaName {
			get {
				return _SchemaName;
			}
			set {
				_SchemaName = value;
			}
		}
		public string TableName {
			get {
				return _TableName;
			}
			set {
				_TableName = value;
			}
		}
		public string Alias {
			get {
				return _Alias;
			}
			set {
				_Alias = value;
			}
		}
		/// <summary>
		/// The list is created on first read, so an unused scan reports an empty sequence rather
		/// than null. The live list is returned, so columns added later show up in sequences
		/// already obtained.
		/// </summary>
		public virtual IEnumerable<PropertyExpression> Columns {
			get {
				if (_Columns == null)
					_Columns = new List<PropertyExpression>();
				return _Columns;
			}
		}

		/// <summary>
		/// This scan is passed into each new column. The column is appended without checking for an
		/// existing column of the same name, so adding a name twice yields two entries.
		/// </summary>
		public virtual PropertyExpression AddColumn(string columnName) {
			PropertyExpression column = new PropertyExpression(columnName, this);
			if (_Columns == null)
				_Columns = new List<PropertyExpression>();
			_Columns.Add(column);
			return column;
		}

		public override void Accept(ExpressionVisitor visitor) {
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(IResultVisitor<TResultType> visitor) {
			return visitor.Visit(this);
		}

		public override EntityExpression Rewrite(IExpressionRewriter rewriter) {
			return rewriter.Visit(this);
		}
	}

	#endregion
}
