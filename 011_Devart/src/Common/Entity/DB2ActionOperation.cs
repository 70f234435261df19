using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents an action with a flag and three text values.
	/// </summary>
	internal class ThreeLabelBoolAction : ActionBase, IDescribedAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ThreeLabelBoolAction"/> class.
		/// </summary>
		protected ThreeLabelBoolAction()
			: base(ActionKind.LabeledFlag)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreeLabelBoolAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ThreeLabelBoolAction CreateInstance()
		{
			// Instances are meant to come from DbActionFactory. The constructor is protected, and
			// this method is marked obsolete to discourage direct calls.
			return new ThreeLabelBoolAction();
		}

		public override void Accept(DbExpressionVisitor visitor)
		{
			// Dispatches to the labeled visit, unlike ItemListAction, which uses the general Visit
			// overload.
			visitor.VisitLabeled(this);
		}

		public bool IsEnabled { get; set; }

		/// <summary>
		/// The table that DROP TABLE removes; SetName() sets it.
		/// </summary>
		public string Name { get; set; }

		public void SetName(string value)
		{
			this.Name = value;
		}

		public string Label { get; set; }

		/// <summary>
		/// IDescribedAction reads and sets Label, Description and Value through these explicit members, so
		/// callers through the interface never see IsEnabled.
		/// </summary>
		string IDescribedAction.GetQuotedSchema()
		{
			return this.Label;
		}

		void IDescribedAction.SetQuotedSchema(string value)
		{
			this.Label = value;
		}

		public string Description { get; set; }

		string IDescribedAction.GetSchema()
		{
			return this.Description;
		}

		void IDescribedAction.SetSchema(string value)
		{
			this.Description = value;
		}

		public string Value { get; set; }

		string IDescribedAction.GetObjectName()
		{
			return this.Value;
		}

		void IDescribedAction.SetObjectName(string value)
		{
			this.Value = value;
		}
	}

	/// <summary>
	/// Represents a named action with three text values.
	/// </summary>
	internal class ThreeTextAction : NamedActionBase, IDescribedAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ThreeTextAction"/> class.
		/// </summary>
		protected ThreeTextAction()
			: base(ActionKind.ThreeText)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreeTextAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ThreeTextAction CreateInstance()
		{
			return new ThreeTextAction();
		}

		public override void Accept(DbExpressionVisitor visitor)
		{
			// Shares VisitNamed with OptionListAction, so that visitor method must handle both
			// types.
			visitor.VisitNamed(this);
		}

		public string Name { get; set; }

		/// <summary>
		/// The table whose primary key is dropped, the key's name, and whether that name is the
		/// generated one.
		/// </summary>
		public string Table { get; set; }

		public string KeyName { get; set; }

		public bool IsDefaultName { get; set; }

		public void SetIsDefaultName(bool value)
		{
			this.IsDefaultName = value;
		}

		public void SetTable(string value)
		{
			this.Table = value;
		}

		public void SetKeyName(string value)
		{
			this.KeyName = value;
		}

		/// <summary>
		/// In this class the interface's label, description and value map to Name, Title and Tag,
		/// not to Label, Description and Value.
		/// </summary>
		string IDescribedAction.GetQuotedSchema()
		{
			return this.Name;
		}

		void IDescribedAction.SetQuotedSchema(string value)
		{
			this.Name = value;
		}

		public string Title { get; set; }

		string IDescribedAction.GetSchema()
		{
			return this.Title;
		}

		void IDescribedAction.SetSchema(string value)
		{
			this.Title = value;
		}

		public string Tag { get; set; }

		string IDescribedAction.GetObjectName()
		{
			return this.Tag;
		}

		void IDescribedAction.SetObjectName(string value)
		{
			this.Tag = value;
		}
	}

	/// <summary>
	/// Represents a named action with a list of items.
	/// </summary>
	internal class ItemListAction : NamedActionBase, IDescribedAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ItemListAction"/> class.
		/// </summary>
		protected ItemListAction()
			: base(ActionKind.ItemList)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemListAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ItemListAction CreateInstance()
		{
			return new ItemListAction();
		}

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		/// <summary>
		/// Items is not initialized here and stays null until a caller assigns a list.
		/// </summary>
		public List<string> Items { get; set; }

		/// <summary>
		/// The foreign key that is dropped (Name), its table (TableName), and whether its name is the
		/// generated one.
		/// </summary>
		public string Name { get; set; }

		public string TableName { get; set; }

		public bool IsDefaultName { get; set; }

		public void SetIsDefaultName(bool value)
		{
			this.IsDefaultName = value;
		}

		public void SetTableName(string value)
		{
			this.TableName = value;
		}

		public void SetName(string value)
		{
			this.Name = value;
		}

		public string Label { get; set; }

		string IDescribedAction.GetQuotedSchema()
		{
			return this.Label;
		}

		void IDescribedAction.SetQuotedSchema(string value)
		{
			this.Label = value;
		}

		public string Description { get; set; }

		string IDescribedAction.GetSchema()
		{
			return this.Description;
		}

		void IDescribedAction.SetSchema(string value)
		{
			this.Description = value;
		}

		public string Value { get; set; }

		string IDescribedAction.GetObjectName()
		{
			return this.Value;
		}

		void IDescribedAction.SetObjectName(string value)
		{
			this.Value = value;
		}
	}

	/// <summary>
	/// Represents a named action with a flag and a list of options.
	/// </summary>
	internal class OptionListAction : NamedActionBase, IDescribedAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OptionListAction"/> class.
		/// </summary>
		protected OptionListAction()
			: base(ActionKind.OptionList)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OptionListAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static OptionListAction CreateInstance()
		{
			return new OptionListAction();
		}

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.VisitNamed(this);
		}

		public bool IsEnabled { get; set; }

		/// <summary>
		/// Options is not initialized here and stays null until a caller assigns a list.
		/// </summary>
		public List<string> Options { get; set; }

		/// <summary>
		/// The index that is dropped and its table.
		/// </summary>
		public string TableName { get; set; }

		public string IndexName { get; set; }

		public void SetTableName(string value)
		{
			this.TableName = value;
		}

		public string GetTableName()
		{
			return this.TableName;
		}

		public void SetIndexName(string value)
		{
			this.IndexName = value;
		}

		public string GetIndexName()
		{
			return this.IndexName;
		}

		public string Label { get; set; }

		string IDescribedAction.GetQuotedSchema()
		{
			return this.Label;
		}

		void IDescribedAction.SetQuotedSchema(string value)
		{
			this.Label = value;
		}

		public string Description { get; set; }

		string IDescribedAction.GetSchema()
		{
			return this.Description;
		}

		void IDescribedAction.SetSchema(string value)
		{
			this.Description = value;
		}

		public string Value { get; set; }

		string IDescribedAction.GetObjectName()
		{
			return this.Value;
		}

		void IDescribedAction.SetObjectName(string value)
		{
			this.Value = value;
		}
	}

	/// <summary>
	/// Represents an action with a text and a required flag.
	/// </summary>
	internal class RequiredTextAction : FlagActionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RequiredTextAction"/> class.
		/// </summary>
		protected RequiredTextAction()
			: base(ActionKind.RequiredText)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RequiredTextAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static RequiredTextAction CreateInstance()
		{
			return new RequiredTextAction();
		}

		/// <summary>
		/// RequiredTextAction does not implement IDescribedAction. Its Text and IsRequired are read
		/// only through the visitor.
		/// </summary>
		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public bool IsRequired { get; set; }

		public string Text { get; set; }

		/// <summary>
		/// The schema that CREATE SCHEMA makes; the same value as Text.
		/// </summary>
		public string Name
		{
			get { return this.Text; }
			set { this.Text = value; }
		}
	}

	/// <summary>
	/// Represents an action with a code and an activity flag.
	/// </summary>
	internal sealed class CodeActiveAction : ProviderObjectBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CodeActiveAction"/> class.
		/// </summary>
		public CodeActiveAction()
			: base(ActionKind.CodeActive)
		{
		}

		public string Code { get; set; }

		public bool IsActive { get; set; }

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Represents an action with a list of names and a table of name values.
	/// </summary>
	internal class NameTableAction : SettingBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NameTableAction"/> class.
		/// </summary>
		protected NameTableAction()
			: base(ActionKind.NameTable)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NameTableAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static NameTableAction CreateInstance()
		{
			return new NameTableAction();
		}

		public string[] Names { get; set; }

		/// <summary>
		/// NameTable is a rectangular array. Its shape is not checked against Names here, so
		/// callers must keep the two consistent.
		/// </summary>
		public string[,] NameTable { get; set; }

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Represents an action with names, aliases and their value tables.
	/// </summary>
	internal class AliasedNameTableAction : SettingBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AliasedNameTableAction"/> class.
		/// </summary>
		protected AliasedNameTableAction()
			: base(ActionKind.AliasedNameTable)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AliasedNameTableAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static AliasedNameTableAction CreateInstance()
		{
			return new AliasedNameTableAction();
		}

		public string[] Names { get; set; }

		/// <summary>
		/// Table goes with Names, and AliasTable goes with Aliases. Nothing here checks that their
		/// sizes agree.
		/// </summary>
		public string[,] Table { get; set; }

		public string[] Aliases { get; set; }

		public string[,] AliasTable { get; set; }

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Represents an action with a list of values and a table of values.
	/// </summary>
	internal class ValueTableAction : SettingBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValueTableAction"/> class.
		/// </summary>
		protected ValueTableAction()
			: base(ActionKind.ValueTable)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueTableAction"/> class.
		/// </summary>
		/// <returns>The created operation.</returns>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ValueTableAction CreateInstance()
		{
			return new ValueTableAction();
		}

		public string[] Values { get; set; }

		/// <summary>
		/// ValueTable is a rectangular array. Its shape is not checked against Values here, so
		/// callers must keep them consistent.
		/// </summary>
		public string[,] ValueTable { get; set; }

		public override void Accept(DbExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
