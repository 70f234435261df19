/*
 * Declares schema-object nodes that a SQL visitor walks: table, view, procedure, function, column
 * and parameter nodes, plus three kinds of string-array nodes. Each node passes a fixed
 * DbCommandActionType to its base constructor and implements Accept as visitor.Visit(this), so the
 * compiler picks the ISqlVisitor overload for the concrete node type. The table, view, procedure
 * and function nodes expose their database, object and column names through explicitly implemented
 * ISchemaNames methods, which forward to public getters with node-specific names. Fields are plain
 * storage filled by setters; nothing is copied, checked or defaulted, so strings, lists and arrays
 * that are never set read as null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common.Entity
{
	/// <summary>
	/// The constructor is protected and Create is marked Obsolete, so creating a node directly
	/// compiles with a warning that points callers to DbActionFactory.
	/// </summary>
	internal class DbTableNode : DbTableActionBase, ISchemaNames
	{
		bool _IsEnabled;
		string _DatabaseName;
		string _TableName;
		string _ColumnName;

		protected DbTableNode() :
			base(DbCommandActionType.Table) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbTableNode Create() {
			return new DbTableNode();
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}

		public bool IsEnabled {
			get {
				return _IsEnabled;
			}
			set {
				_IsEnabled = value;
			}
		}

		public string Database() {
			return _DatabaseName;
		}

		/// <summary>
		/// ISchemaNames callers read DatabaseName, TableName and ColumnName. Here these map to
		/// Database, TableName2 and Alias, which return the values stored by SetDatabaseName,
		/// SetTableName and SetColumnName.
		/// </summary>
		string ISchemaNames.DatabaseName() {
			return this.Database();
		}

		public void SetDatabaseName(string value) {
			_DatabaseName = value;
		}

		public string TableName2() {
			return _TableName;
		}

		string ISchemaNames.TableName() {
			return this.TableName2();
		}

		public void SetTableName(string value) {
			_TableName = value;
		}

		public string Alias() {
			return _ColumnName;
		}

		string ISchemaNames.ColumnName() {
			return this.Alias();
		}

		public void SetColumnName(string value) {
			_ColumnName = value;
		}
	}

	/// <summary>
	/// Uses the same naming scheme as the table node, but derives from DbObjectActionBase and has
	/// no IsEnabled flag. Table is the value that ISchemaNames.TableName returns.
	/// </summary>
	internal class DbViewNode : DbObjectActionBase, ISchemaNames
	{
		string _DatabaseName;
		string _TableName;
		string _ColumnName;

		protected DbViewNode() :
			base(DbCommandActionType.View) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbViewNode Create() {
			return new DbViewNode();
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}

		public string Database() {
			return _DatabaseName;
		}

		string ISchemaNames.DatabaseName() {
			return this.Database();
		}

		public void SetDatabaseName(string value) {
			_DatabaseName = value;
		}

		public string Table() {
			return _TableName;
		}

		string ISchemaNames.TableName() {
			return this.Table();
		}

		public void SetTableName(string value) {
			_TableName = value;
		}

		public string Alias() {
			return _ColumnName;
		}

		string ISchemaNames.ColumnName() {
			return this.Alias();
		}

		public void SetColumnName(string value) {
			_ColumnName = value;
		}
	}

	/// <summary>
	/// Holds a procedure's argument list alongside its names. ISchemaNames.TableName returns the
	/// procedure name stored by SetTableName.
	/// </summary>
	internal class DbProcedureNode : DbObjectActionBase, ISchemaNames
	{
		List<string> _Arguments;
		string _DatabaseName;
		string _TableName;
		string _ColumnName;

		protected DbProcedureNode() :
			base(DbCommandActionType.Procedure) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbProcedureNode Create() {
			return new DbProcedureNode();
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}

		/// <summary>
		/// The list is stored by reference and never created here, so it is null until assigned.
		/// Changes a caller makes through its own reference are visible to visitors.
		/// </summary>
		public List<string> Arguments {
			get {
				return _Arguments;
			}
			set {
				_Arguments = value;
			}
		}

		public string Database() {
			return _DatabaseName;
		}

		string ISchemaNames.DatabaseName() {
			return this.Database();
		}

		public void SetDatabaseName(string value) {
			_DatabaseName = value;
		}

		public string ProcedureName() {
			return _TableName;
		}

		string ISchemaNames.TableName() {
			return this.ProcedureName();
		}

		public void SetTableName(string value) {
			_TableName = value;
		}

		public string Alias() {
			return _ColumnName;
		}

		string ISchemaNames.ColumnName() {
			return this.Alias();
		}

		public void SetColumnName(string value) {
			_ColumnName = value;
		}
	}

	/// <summary>
	/// Works like the procedure node but adds an IsEnabled flag. The database name stored by
	/// SetDatabaseName is read back through Owner.
	/// </summary>
	internal class DbFunctionNode : DbObjectActionBase, ISchemaNames
	{
		bool _IsEnabled;
		List<string> _Arguments;
		string _DatabaseName;
		string _TableName;
		string _ColumnName;

		protected DbFunctionNode() :
			base(DbCommandActionType.Function) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbFunctionNode Create() {
			return new DbFunctionNode();
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}

		public bool IsEnabled {
			get {
				return _IsEnabled;
			}
			set {
				_IsEnabled = value;
			}
		}

		public List<string> Arguments {
			get {
				return _Arguments;
			}
			set {
				_Arguments = value;
			}
		}

		public string Owner() {
			return _DatabaseName;
		}

		string ISchemaNames.DatabaseName() {
			return this.Owner();
		}

		public void SetDatabaseName(string value) {
			_DatabaseName = value;
		}

		public string FunctionName() {
			return _TableName;
		}

		string ISchemaNames.TableName() {
			return this.FunctionName();
		}

		public void SetTableName(string value) {
			_TableName = value;
		}

		public string Alias() {
			return _ColumnName;
		}

		string ISchemaNames.ColumnName() {
			return this.Alias();
		}

		public void SetColumnName(string value) {
			_ColumnName = value;
		}
	}

	/// <summary>
	/// The column node's own state is only nullability and a default-value string; IsNullable reads
	/// false until it is set.
	/// </summary>
	internal class DbColumnNode : DbColumnActionBase
	{
		bool _IsNullable;
		string _DefaultValue;

		protected DbColumnNode() :
			base(DbCommandActionType.Column) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbColumnNode Create() {
			return new DbColumnNode();
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}

		public bool IsNullable {
			get {
				return _IsNullable;
			}
			set {
				_IsNullable = value;
			}
		}

		public string DefaultValue {
			get {
				return _DefaultValue;
			}
			set {
				_DefaultValue = value;
			}
		}
	}

	/// <summary>
	/// Unlike the other nodes, this one is sealed, derives from SchemaStep and has a public
	/// constructor, so it is created directly rather than through a Create method.
	/// </summary>
	internal sealed class DbParameterNode : SchemaStep
	{
		string _Label;
		bool _IsOptional;

		public DbParameterNode() :
			base(DbCommandActionType.Parameter) {
		}

		public string Label {
			get {
				return _Label;
			}
			set {
				_Label = value;
			}
		}

		public bool IsOptional {
			get {
				return _IsOptional;
			}
			set {
				_IsOptional = value;
			}
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Carries a one-dimensional and a two-dimensional string array. Neither is sized here or tied
	/// to the other, and both stay null until set.
	/// </summary>
	internal class DbArrayNode : DbCommandActionBase
	{
		string[] _Values;
		string[,] _Matrix;

		protected DbArrayNode() :
			base(DbCommandActionType.Array) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbArrayNode Create() {
			return new DbArrayNode();
		}

		/// <summary>
		/// The getter returns the stored array itself, so writing into its elements changes the
		/// node's contents.
		/// </summary>
		public string[] Values {
			get {
				return _Values;
			}
			set {
				_Values = value;
			}
		}

		public string[,] Matrix {
			get {
				return _Matrix;
			}
			set {
				_Matrix = value;
			}
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Keeps keys and rows each as a flat array plus a matrix: four independent arrays that nothing
	/// here keeps consistent with one another.
	/// </summary>
	internal class DbCompositeArrayNode : DbCommandActionBase
	{
		string[] _Keys;
		string[,] _KeyMatrix;
		string[] _Rows;
		string[,] _RowMatrix;

		protected DbCompositeArrayNode() :
			base(DbCommandActionType.CompositeArray) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbCompositeArrayNode Create() {
			return new DbCompositeArrayNode();
		}

		public string[] Keys {
			get {
				return _Keys;
			}
			set {
				_Keys = value;
			}
		}

		public string[,] KeyMatrix {
			get {
				return _KeyMatrix;
			}
			set {
				_KeyMatrix = value;
			}
		}

		public string[] Rows {
			get {
				return _Rows;
			}
			set {
				_Rows = value;
			}
		}

		public string[,] RowMatrix {
			get {
				return _RowMatrix;
			}
			set {
				_RowMatrix = value;
			}
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Has the same shape as DbArrayNode under different names, with its own action type so that
	/// visitors can tell the two apart.
	/// </summary>
	internal class DbLookupArrayNode : DbCommandActionBase
	{
		string[] _Items;
		string[,] _ItemMatrix;

		protected DbLookupArrayNode() :
			base(DbCommandActionType.LookupArray) {
		}

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static DbLookupArrayNode Create() {
			return new DbLookupArrayNode();
		}

		public string[] Items {
			get {
				return _Items;
			}
			set {
				_Items = value;
			}
		}

		public string[,] ItemMatrix {
			get {
				return _ItemMatrix;
			}
			set {
				_ItemMatrix = value;
			}
		}

		public override void Accept(ISqlVisitor visitor) {
			visitor.Visit(this);
		}
	}
}
