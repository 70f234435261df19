/*
 * Edits the parameter collection of an IDbCommand in a WinForms frame. A list view shows parameter
 * names in collection order, and a details group shows the selected parameter's type, direction,
 * value, size and source mapping. FillControls rebuilds the list from Command, and selection
 * changes call SelectedParameterChanged to load the details. The event handlers write each edit
 * back to the parameter and set Modified, but skip while isUpdating is raised during loading.
 * ReadOnly and EditableCollection decide what is enabled, and each enabling method rechecks
 * FReadOnly after working out its own state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// Abstract base whose virtual hooks let subclasses supply their own type enum, direction list,
	/// name base, value editor and type handling.
	/// </summary>
	public abstract class ParametersFrame : EditorFrame
	{
		private System.Windows.Forms.Button btMoveDown;
		private System.Windows.Forms.Button btMoveUp;
		/// <summary>
		/// Item i of this list must always match parameter i of Command.Parameters, since the
		/// indexer and every handler translate list indexes straight into collection indexes.
		/// </summary>
		public System.Windows.Forms.ListView ParametersList;
		private System.Windows.Forms.ColumnHeader parameterNameColumn;
		protected System.Windows.Forms.Button RemoveButton;
		protected System.Windows.Forms.Button AddButton;
		protected System.Windows.Forms.Label ParameterNameLabel;
		protected System.Windows.Forms.GroupBox DetailsGroupBox;
		public System.Windows.Forms.Label SourceVersionLabel;
		public System.Windows.Forms.Label SourceColumnLabel;
		public System.Windows.Forms.ComboBox SourceVersionComboBox;
		public System.Windows.Forms.ComboBox SourceColumnComboBox;
		protected System.Windows.Forms.Label SizeLabel;
		protected System.Windows.Forms.TextBox SizeTextBox;
		protected System.Windows.Forms.CheckBox NullValueCheckBox;
		protected System.Windows.Forms.Label ValueLabel;
		private System.Windows.Forms.Label lbDataType;
		protected System.Windows.Forms.Label DirectionLabel;
		protected System.Windows.Forms.TextBox ValueTextBox;
		protected System.Windows.Forms.ComboBox DirectionComboBox;
		private System.Windows.Forms.ComboBox cbDataType;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem miAdd;
		private System.Windows.Forms.MenuItem miEdit;
		private System.Windows.Forms.MenuItem miDelete;
		private System.Windows.Forms.MenuItem miSeparator;
		private System.Windows.Forms.MenuItem miMoveUp;
		private System.Windows.Forms.MenuItem miMoveDown;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Generated names are this base followed by a number, such as Param1 or Param2.
		/// </summary>
		private const string ParameterNameBase = "Param";
		private const string ParamAlreadyExistMessage = "Parameter with name '{0}' already exists.";
		private const string ErrorCaption = "Error";

		/// <summary>
		/// The edited command; handlers change its parameters in place through the indexer.
		/// </summary>
		private IDbCommand FCommand;
		private System.Windows.Forms.ImageList images;
		protected Button ValueEditButton;
		protected CheckBox NullMappingCheckBox;
		protected bool isUpdating = false;
		private bool FReadOnly = false;
		

		public ParametersFrame()
		{
			InitializeComponent();
			FillLists();
		}

		/// <summary>
		/// Both lists are cleared before FillLists so the entries added by the constructor are not
		/// repeated. Afterwards the direction controls are the only optional ones left visible.
		/// </summary>
		public virtual void InitializeForWebEnvironment()
		{
			cbDataType.Items.Clear();
			this.DirectionComboBox.Items.Clear();
			this.SourceVersionComboBox.Items.Clear();
			FillLists();
			this.DirectionComboBox.Visible = true;
			this.DirectionLabel.Visible = true;
			this.SourceVersionComboBox.Visible = false;
			this.SourceColumnLabel.Visible = false;
			this.SourceColumnComboBox.Visible = false;
			this.SourceVersionLabel.Visible = false;
            this.NullMappingCheckBox.Visible = false;
			this.NullValueCheckBox.Visible = false;
			this.ValueLabel.Text = "Default Value";
		}

		/// <summary>
		/// SelectedParameterChanged finds the current type with Items.IndexOf, so GetDbType and
		/// SetDbType overrides must use values of this same enum.
		/// </summary>
		protected virtual Array GetDbTypeValues()
		{
			return Enum.GetValues(typeof(DbType));
		}

		protected virtual Array GetWebDbTypeValues()
		{
			return Enum.GetValues(typeof(TypeCode));
		}

		protected virtual Array GetParameterDirection()
		{
			return Enum.GetValues(typeof(ParameterDirection));
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				  components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// cbDataType is Sorted, so its items appear in the order of their text rather than enum
		/// order; lookups therefore always go through the item objects, not through positions.
		/// </summary>
		private void FillLists()
		{
			Array arr = GetDbTypeValues();
			for (int i = 0; i < arr.Length; i++)
				cbDataType.Items.Add(arr.GetValue(i));
			
			arr = GetParameterDirection();
			for (int i = 0; i < arr.Length; i++)
				DirectionComboBox.Items.Add(arr.GetValue(i));

			arr = Enum.GetValues(typeof(DataRowVersion));
			for (int i = 0; i < arr.Length; i++)
				SourceVersionComboBox.Items.Add(arr.GetValue(i));
		}
		
		public IDbCommand Command
		{
			get
			{
				return FCommand;
			}			
			set
			{
				FCommand = value;
			}
		}

		/// <summary>
		/// Returns null only when no command is set; an index out of range is not checked here.
		/// </summary>
		public IDbDataParameter this[int paramIndex] 
		{
			get
			{
				if (FCommand != null)
					return (IDbDataParameter)FCommand.Parameters[paramIndex];
				return null;
			}
		}
		
		/// <summary>
		/// MultiSelect is off, so there is at most one selected index.
		/// </summary>
		public IDbDataParameter SelectedParameter
		{
			get
			{
				if (ParametersList.SelectedIndices.Count > 0)
					return this[ParametersList.SelectedIndices[0]];
				return null;
			}
		}
		/// <summary>
		/// Index of the parameter last loaded into the details, or -1. It lets EnabledEditing judge
		/// the direction while the list briefly has no selection.
		/// </summary>
		private int fLastIndex = -1;
		public IDbDataParameter LastSelectedParameter
		{
			get
			{
				// The bounds check covers a parameter removed after it was loaded.
				if (FCommand != null && fLastIndex < FCommand.Parameters.Count && fLastIndex > -1)
					return this[fLastIndex];
				return null;
			}
		}
		
		public int SelectedParamIndex
		{
			get
			{
				if (ParametersList.SelectedIndices.Count > 0)
					return ParametersList.SelectedIndices[0];
				return -1;
			}
			// Clearing first lets -1 leave nothing selected; any other value must be a valid item
			// index. Selecting raises SelectedIndexChanged, which loads the details.
			set
			{
				ParametersList.SelectedItems.Clear();
				if (value != -1)
				{
					ParametersList.Items[value].Selected = true;
					ParametersList.Items[value].Focused = true;
				}
			}
		}
		
		protected virtual Enum GetDbType(int paramIndex)
		{
			return this[paramIndex].DbType;
		}

		protected virtual void SetDbType(int paramIndex, Enum dbType)
		{
			// Casting through object unboxes the Enum, so this throws InvalidCastException unless
			// dbType is a boxed DbType.
			this[paramIndex].DbType = (DbType)(object)dbType;
		}

		public bool EditableCollection
		{
			get 
			{
				return FEditableCollection;
			}
			// FReadOnly overrides value for Add and label editing. The context menu is still
			// attached, and its Popup handler disables the items in read-only mode.
			set 
			{
				FEditableCollection = value;
				AddButton.Enabled = value;
				ParametersList.LabelEdit = value;
				if (FReadOnly)
				{
					AddButton.Enabled = false;
					ParametersList.LabelEdit = false;
				}
				if (value)
					ParametersList.ContextMenu = contextMenu1;
				else
					ParametersList.ContextMenu = null;
			}
		}

		private bool FEditableCollection = true;

		/// <summary>
		/// Rebuilds the list from scratch. It restores the previous selection if that index still
		/// exists, and otherwise selects index 0. Example: with index 2 selected and two parameters
		/// left, index 2 is out of range, so index 0 is selected.
		/// </summary>
		public override void FillControls()
		{
			// Read before Items.Clear, which drops the selection.
			int saveIndex = SelectedParamIndex;
			ParametersList.Items.Clear();
			bool paramCountIsNotNull = FCommand.Parameters.Count > 0;
			EnableControls(paramCountIsNotNull);
			// Overrides the Remove state that EnableControls just set, so editability is also
			// required.
			RemoveButton.Enabled = paramCountIsNotNull && EditableCollection;
			if (FReadOnly)
				RemoveButton.Enabled = false;
			if (paramCountIsNotNull)
			{
				for (int i = 0; i < FCommand.Parameters.Count; i++)
					ParametersList.Items.Add(this[i].ParameterName);
				if (saveIndex >= 0 && saveIndex < FCommand.Parameters.Count)
					SelectedParamIndex = saveIndex;
				else
					SelectedParamIndex = 0;
			}
			else
			{
				// With no parameters no selection event fires, so the controls are cleared here.
				// isUpdating stops their change handlers from writing to a parameter that does not
				// exist.
				isUpdating = true;
				try 
				{
					ClearParameterControls();
				}
				finally
				{
					isUpdating = false;
				}
			}
		}

		protected virtual void ClearParameterControls()
		{
			cbDataType.SelectedIndex = -1;
			DirectionComboBox.SelectedIndex = -1;
			ValueTextBox.Text = "";
			SizeTextBox.Text = "";
			NullValueCheckBox.Checked = false;
			NullMappingCheckBox.Checked = false;
			SourceColumnComboBox.Text = "";
			SourceVersionComboBox.SelectedIndex = -1;
		}
		
		public override void GetFromControls()
		{
			// A typed value is written on the value box's Leave; a dialog confirmed with Enter
			// closes without leaving the box, so the value is written here.
			if (ValueTextBox.Focused)
				edValue_Leave(ValueTextBox, EventArgs.Empty);
		}

		/// <summary>
		/// DbType.Object disables the value box and everything tied to it, and the size controls
		/// are always disabled in this base. SelectedParameterChanged later combines this state
		/// with the direction through its final UpdateDataEnabled call.
		/// </summary>
		protected virtual void ParameterDbTypeChanged(Enum dbType)
		{
			this.UpdateDataEnabled(EnabledEditing);
			this.ValueTextBox.Enabled = !((DbType)(object)dbType == DbType.Object);
			this.ValueEditButton.Enabled = ValueTextBox.Enabled;
			this.ValueLabel.Enabled = ValueTextBox.Enabled;
			this.NullValueCheckBox.Enabled = ValueTextBox.Enabled;
			this.NullMappingCheckBox.Enabled = ValueTextBox.Enabled;
			this.SizeLabel.Enabled = false;
			this.SizeTextBox.Enabled = false;
			if (FReadOnly)
			{
				this.ValueTextBox.Enabled = false;
				this.ValueEditButton.Enabled = false;
				this.ValueLabel.Enabled = false;
				this.NullValueCheckBox.Enabled = false;
				this.NullMappingCheckBox.Enabled = false;
				this.SizeLabel.Enabled = false;
				this.SizeTextBox.Enabled = false;
			}
		}

		/// <summary>
		/// Value controls go through UpdateDataEnabled, which also requires an input direction.
		/// </summary>
		protected virtual void EnableControls(bool enable)
		{
			if (FReadOnly)
				enable = false;
			this.UpdateDataEnabled(EnabledEditing && enable);
			this.cbDataType.Enabled = enable;
			this.lbDataType.Enabled = enable;
			this.DirectionComboBox.Enabled = enable;
			this.DirectionLabel.Enabled = enable;
			this.SizeTextBox.Enabled = enable;
			this.SizeLabel.Enabled = enable;
			this.RemoveButton.Enabled = enable;
			this.btMoveUp.Enabled = enable;
			this.btMoveDown.Enabled = enable;
			this.SourceColumnComboBox.Enabled = enable;
			this.SourceColumnLabel.Enabled = enable;
			this.SourceVersionComboBox.Enabled = enable;
			this.SourceVersionLabel.Enabled = enable;
		}

		/// <summary>
		/// Loads the parameter at index into every detail control under isUpdating and records it
		/// in fLastIndex. The type is set first so that ParameterDbTypeChanged fixes
		/// ValueTextBox.Enabled, which then decides the Null checkbox and the last
		/// UpdateDataEnabled call.
		/// </summary>
		protected virtual void SelectedParameterChanged(int index)
		{
			isUpdating = true;
			this.fLastIndex = index;
			try
			{
				this.cbDataType.SelectedIndex = this.cbDataType.Items.IndexOf(GetDbType(index));
				this.UpdateDataEnabled(EnabledEditing);
				ParameterDbTypeChanged(GetDbType(index));
				this.DirectionComboBox.SelectedIndex = this.DirectionComboBox.Items.IndexOf(this[index].Direction);
				DisplayValue(this[index]);
				// A size of 0 shows as empty text, and edSize_Leave turns empty text back into 0.
				if (this[index].Size == 0)
					SizeTextBox.Text = "";
				else
					SizeTextBox.Text = this[index].Size.ToString();
				// When value editing is off, as for output directions or the Object type, the box
				// shows unchecked. In read-only mode it still shows whether the value is null.
				if (this.NullValueCheckBox.Enabled || FReadOnly)
					this.NullValueCheckBox.Checked = Utils.IsNull(this[index].Value);
				else
					this.NullValueCheckBox.Checked = false;
				// Requires the parameter to derive from DbParameterBase.
				this.NullMappingCheckBox.Checked = (this[index] as DbParameterBase).SourceColumnNullMapping;
				this.SourceColumnComboBox.Text = this[index].SourceColumn;
				this.SourceVersionComboBox.SelectedItem = this[index].SourceVersion;
				this.UpdateDataEnabled(EnabledEditing && this.ValueTextBox.Enabled);
			}
			finally
			{
				isUpdating = false;
			}
		}

		/// <summary>
		/// btValue_Click casts the result to ParameterValueEditorForm, so an override must return
		/// that type or a subclass.
		/// </summary>
		protected virtual System.Windows.Forms.Form CreateParamValueEditor()
		{
			return new ParameterValueEditorForm(this);
		}

		protected virtual string GetParameterBaseName()
		{
			return ParameterNameBase;
		}

		/// <summary>
		/// The scan restarts after each hit, so the order of existing names does not matter.
		/// Example: with Param1, Param3 and Param2, the index rises 1→2→3→4 and the result is
		/// Param4. The comparison is case-sensitive.
		/// </summary>
		private string GenerateParameterName()
		{
			bool nameExist;
			int nameIndex = 1, i;
			do
			{
				nameExist = false;
				for (i = 0; i < FCommand.Parameters.Count; i++)
					if (this[i].ParameterName == GetParameterBaseName() + nameIndex.ToString())
					{
						nameExist = true;
						nameIndex++;
						break;
					}
			}
			while (nameExist);
			return GetParameterBaseName() + nameIndex.ToString();
		}

		/// <summary>
		/// Each array element is followed by "; ", and elements Utils.IsNull accepts show as
		/// (null). Example: {1, null} shows as "1; (null); ".
		/// </summary>
		protected virtual void DisplayValue(IDbDataParameter parameter)
		{
			object val = parameter.Value;
			if (Utils.IsNull(val))
				ValueTextBox.Text = String.Empty;
			else if (val.GetType().IsArray)
			{
				var builder = new StringBuilder(256);
				foreach (object value in (Array)val)
				{
					if (Utils.IsNull(value))
						builder.Append("(null)");
					else
						builder.Append(value.ToString());
					builder.Append("; ");
				}
				ValueTextBox.Text = builder.ToString();
			}
			else
				ValueTextBox.Text = val.ToString();
		}

		/// <summary>
		/// Each button is wired to the same handler as its context menu item, so both paths behave
		/// alike. MouseUp from both the list and the frame goes to ParametersFrame_MouseUp.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersFrame)); 
			this.btMoveDown = new System.Windows.Forms.Button();
            this.images = new System.Windows.Forms.ImageList(this.components);
			this.btMoveUp = new System.Windows.Forms.Button();
			this.ParametersList = new System.Windows.Forms.ListView();
			this.parameterNameColumn = new System.Windows.Forms.ColumnHeader();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.AddButton = new System.Windows.Forms.Button();
			this.ParameterNameLabel = new System.Windows.Forms.Label();
			this.DetailsGroupBox = new System.Windows.Forms.GroupBox();
			this.NullMappingCheckBox = new System.Windows.Forms.CheckBox();
			this.ValueEditButton = new System.Windows.Forms.Button();
			this.SourceVersionComboBox = new System.Windows.Forms.ComboBox();
			this.SourceColumnComboBox = new System.Windows.Forms.ComboBox();
			this.SizeTextBox = new System.Windows.Forms.TextBox();
			this.NullValueCheckBox = new System.Windows.Forms.CheckBox();
			this.ValueTextBox = new System.Windows.Forms.TextBox();
			this.DirectionComboBox = new System.Windows.Forms.ComboBox();
			this.cbDataType = new System.Windows.Forms.ComboBox();
			this.lbDataType = new System.Windows.Forms.Label();
			this.DirectionLabel = new System.Windows.Forms.Label();
			this.ValueLabel = new System.Windows.Forms.Label();
			this.SizeLabel = new System.Windows.Forms.Label();
			this.SourceColumnLabel = new System.Windows.Forms.Label();
			this.SourceVersionLabel = new System.Windows.Forms.Label();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miAdd = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miSeparator = new System.Windows.Forms.MenuItem();
			this.miMoveUp = new System.Windows.Forms.MenuItem();
			this.miMoveDown = new System.Windows.Forms.MenuItem();
			this.DetailsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// btMoveDown
			// 
			this.btMoveDown.Enabled = false;
			this.btMoveDown.ImageIndex = 1;
            this.btMoveDown.ImageList = this.images;
			this.btMoveDown.Location = new System.Drawing.Point(169, 52);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(23, 23);
			this.btMoveDown.TabIndex = 17;
			this.btMoveDown.TabStop = false;
			this.btMoveDown.Click += new System.EventHandler(this.miMoveDown_Click);
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Magenta;
			this.images.Images.SetKeyName(0, "");
			this.images.Images.SetKeyName(1, "");
			// 
			// btMoveUp
			// 
			this.btMoveUp.Enabled = false;
			this.btMoveUp.ImageIndex = 0;
			this.btMoveUp.ImageList = this.images;
			this.btMoveUp.Location = new System.Drawing.Point(169, 24);
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(23, 23);
			this.btMoveUp.TabIndex = 16;
			this.btMoveUp.TabStop = false;
			this.btMoveUp.Click += new System.EventHandler(this.miMoveUp_Click);
			// 
			// ParametersList
			// 
			this.ParametersList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.ParametersList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.parameterNameColumn});
			this.ParametersList.FullRowSelect = true;
			this.ParametersList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.ParametersList.HideSelection = false;
			this.ParametersList.Location = new System.Drawing.Point(8, 24);
			this.ParametersList.MultiSelect = false;
			this.ParametersList.Name = "lvParamName";
			this.ParametersList.Size = new System.Drawing.Size(152, 160);
			this.ParametersList.TabIndex = 11;
			this.ParametersList.UseCompatibleStateImageBehavior = false;
			this.ParametersList.View = System.Windows.Forms.View.Details;
			this.ParametersList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvParamName_AfterLabelEdit);
			this.ParametersList.SelectedIndexChanged += new System.EventHandler(this.lvParamName_SelectedIndexChanged);
			this.ParametersList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ParametersFrame_MouseUp);
			this.ParametersList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvParamNames_MouseDown);
			this.ParametersList.KeyUp += new KeyEventHandler(lvParamName_KeyUp);
			// 
			// parameterNameColumn
			// 
			this.parameterNameColumn.Text = "Parameter Name";
			this.parameterNameColumn.Width = 148;
			// 
			// RemoveButton
			// 
			this.RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.RemoveButton.BackColor = System.Drawing.SystemColors.Control;
			this.RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RemoveButton.Location = new System.Drawing.Point(88, 195);
			this.RemoveButton.Name = "btRemove";
			this.RemoveButton.Size = new System.Drawing.Size(73, 23);
			this.RemoveButton.TabIndex = 13;
			this.RemoveButton.Text = "Remove";
			this.RemoveButton.UseVisualStyleBackColor = false;
			this.RemoveButton.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// AddButton
			// 
			this.AddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddButton.BackColor = System.Drawing.SystemColors.Control;
			this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddButton.Location = new System.Drawing.Point(8, 195);
			this.AddButton.Name = "btAdd";
			this.AddButton.Size = new System.Drawing.Size(73, 23);
			this.AddButton.TabIndex = 12;
			this.AddButton.Text = "Add";
			this.AddButton.UseVisualStyleBackColor = false;
			this.AddButton.Click += new System.EventHandler(this.miAdd_Click);
			// 
			// ParameterNameLabel
			// 
			this.ParameterNameLabel.AutoSize = true;
			this.ParameterNameLabel.Location = new System.Drawing.Point(8, 8);
			this.ParameterNameLabel.Name = "lbParameterName";
			this.ParameterNameLabel.Size = new System.Drawing.Size(87, 13);
			this.ParameterNameLabel.TabIndex = 15;
			this.ParameterNameLabel.Text = "Parameter Name";
			// 
			// DetailsGroupBox
			// 
			this.DetailsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.DetailsGroupBox.Controls.Add(this.NullMappingCheckBox);
			this.DetailsGroupBox.Controls.Add(this.ValueEditButton);
			this.DetailsGroupBox.Controls.Add(this.SourceVersionComboBox);
			this.DetailsGroupBox.Controls.Add(this.SourceColumnComboBox);
			this.DetailsGroupBox.Controls.Add(this.SizeTextBox);
			this.DetailsGroupBox.Controls.Add(this.NullValueCheckBox);
			this.DetailsGroupBox.Controls.Add(this.ValueTextBox);
			this.DetailsGroupBox.Controls.Add(this.DirectionComboBox);
			this.DetailsGroupBox.Controls.Add(this.cbDataType);
			this.DetailsGroupBox.Controls.Add(this.lbDataType);
			this.DetailsGroupBox.Controls.Add(this.DirectionLabel);
			this.DetailsGroupBox.Controls.Add(this.ValueLabel);
			this.DetailsGroupBox.Controls.Add(this.SizeLabel);
			this.DetailsGroupBox.Controls.Add(this.SourceColumnLabel);
			this.DetailsGroupBox.Controls.Add(this.SourceVersionLabel);
			this.DetailsGroupBox.Location = new System.Drawing.Point(201, 8);
			this.DetailsGroupBox.Name = "panel1";
			this.DetailsGroupBox.Size = new System.Drawing.Size(272, 212);
			this.DetailsGroupBox.TabIndex = 14;
			this.DetailsGroupBox.TabStop = false;
			// 
			// NullMappingCheckBox
			// 
			this.NullMappingCheckBox.Location = new System.Drawing.Point(8, 133);
			this.NullMappingCheckBox.Name = "cbIsNullMapping";
			this.NullMappingCheckBox.Size = new System.Drawing.Size(124, 24);
			this.NullMappingCheckBox.TabIndex = 9;
			this.NullMappingCheckBox.Text = "Is Null Mapping";
			this.NullMappingCheckBox.CheckedChanged += new System.EventHandler(this.cbIsNullMapping_CheckedChanged);
			// 
			// ValueEditButton
			// 
			this.ValueEditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ValueEditButton.BackColor = System.Drawing.SystemColors.Control;
			this.ValueEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ValueEditButton.Location = new System.Drawing.Point(235, 79);
			this.ValueEditButton.Name = "btValue";
			this.ValueEditButton.Size = new System.Drawing.Size(27, 21);
			this.ValueEditButton.TabIndex = 7;
			this.ValueEditButton.Text = "...";
			this.ValueEditButton.UseVisualStyleBackColor = false;
			this.ValueEditButton.Click += new System.EventHandler(this.btValue_Click);
			// 
			// SourceVersionComboBox
			// 
			this.SourceVersionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SourceVersionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SourceVersionComboBox.Location = new System.Drawing.Point(152, 175);
			this.SourceVersionComboBox.Name = "cbSourceVersion";
			this.SourceVersionComboBox.Size = new System.Drawing.Size(110, 21);
			this.SourceVersionComboBox.TabIndex = 15;
			this.SourceVersionComboBox.SelectedIndexChanged += new System.EventHandler(this.cbSourceVersion_SelectedIndexChanged);
			// 
			// SourceColumnComboBox
			// 
			this.SourceColumnComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.SourceColumnComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.SourceColumnComboBox.Location = new System.Drawing.Point(8, 175);
			this.SourceColumnComboBox.Name = "cbSourceColumn";
			this.SourceColumnComboBox.Size = new System.Drawing.Size(136, 21);
			this.SourceColumnComboBox.TabIndex = 13;
			this.SourceColumnComboBox.Leave += new System.EventHandler(this.cbSourceColumn_Leave);
			this.SourceColumnComboBox.TextChanged += new System.EventHandler(this.OnDataTextChanged);
			// 
			// SizeTextBox
			// 
			this.SizeTextBox.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.SizeTextBox.Enabled = false;
			this.SizeTextBox.Location = new System.Drawing.Point(152, 126);
			this.SizeTextBox.Name = "edSize";
			this.SizeTextBox.Size = new System.Drawing.Size(110, 21);
			this.SizeTextBox.TabIndex = 11;
			this.SizeTextBox.TextChanged += new System.EventHandler(this.OnDataTextChanged);
			this.SizeTextBox.Leave += new System.EventHandler(this.edSize_Leave);
			// 
			// NullValueCheckBox
			// 
			this.NullValueCheckBox.Location = new System.Drawing.Point(8, 109);
			this.NullValueCheckBox.Name = "cbNull";
			this.NullValueCheckBox.Size = new System.Drawing.Size(96, 23);
			this.NullValueCheckBox.TabIndex = 8;
			this.NullValueCheckBox.Text = "Null Value";
			this.NullValueCheckBox.Click += new System.EventHandler(this.chkNull_Click);
			// 
			// ValueTextBox
			// 
			this.ValueTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
									| AnchorStyles.Right)));
			this.ValueTextBox.Location = new System.Drawing.Point(8, 79);
			this.ValueTextBox.Name = "edValue";
			this.ValueTextBox.Size = new System.Drawing.Size(222, 21);
			this.ValueTextBox.TabIndex = 6;
			this.ValueTextBox.TextChanged += new System.EventHandler(this.edValue_TextChanged);
			this.ValueTextBox.Leave += new System.EventHandler(this.edValue_Leave);
			// 
			// DirectionComboBox
			// 
			this.DirectionComboBox.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.DirectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DirectionComboBox.DropDownWidth = 72;
			this.DirectionComboBox.Location = new System.Drawing.Point(152, 31);
			this.DirectionComboBox.Name = "cbDirection";
			this.DirectionComboBox.Size = new System.Drawing.Size(110, 21);
			this.DirectionComboBox.TabIndex = 4;
			this.DirectionComboBox.SelectedIndexChanged += new System.EventHandler(this.cbDirection_SelectedIndexChanged);
			// 
			// cbDataType
			// 
			this.cbDataType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.cbDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDataType.DropDownWidth = 182;
			this.cbDataType.Location = new System.Drawing.Point(8, 31);
			this.cbDataType.Name = "cbDataType";
			this.cbDataType.Size = new System.Drawing.Size(136, 21);
			this.cbDataType.Sorted = true;
			this.cbDataType.TabIndex = 2;
			this.cbDataType.SelectedIndexChanged += new System.EventHandler(this.cbDataType_SelectedIndexChanged);
			// 
			// lbDataType
			// 
			this.lbDataType.AutoSize = true;
			this.lbDataType.Location = new System.Drawing.Point(8, 14);
			this.lbDataType.Name = "lbDataType";
			this.lbDataType.Size = new System.Drawing.Size(57, 13);
			this.lbDataType.TabIndex = 1;
			this.lbDataType.Text = "Data Type";
			// 
			// DirectionLabel
			// 
			this.DirectionLabel.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.DirectionLabel.AutoSize = true;
			this.DirectionLabel.Location = new System.Drawing.Point(152, 15);
			this.DirectionLabel.Name = "lbDirection";
			this.DirectionLabel.Size = new System.Drawing.Size(49, 13);
			this.DirectionLabel.TabIndex = 3;
			this.DirectionLabel.Text = "Direction";
			// 
			// ValueLabel
			// 
			this.ValueLabel.AutoSize = true;
			this.ValueLabel.Location = new System.Drawing.Point(8, 62);
			this.ValueLabel.Name = "lbValue";
			this.ValueLabel.Size = new System.Drawing.Size(33, 13);
			this.ValueLabel.TabIndex = 5;
			this.ValueLabel.Text = "Value";
			// 
			// SizeLabel
			// 
			this.SizeLabel.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.SizeLabel.AutoSize = true;
			this.SizeLabel.Location = new System.Drawing.Point(152, 111);
			this.SizeLabel.Name = "lbSize";
			this.SizeLabel.Size = new System.Drawing.Size(26, 13);
			this.SizeLabel.TabIndex = 10;
			this.SizeLabel.Text = "Size";
			// 
			// SourceColumnLabel
			// 
			this.SourceColumnLabel.AutoSize = true;
			this.SourceColumnLabel.Location = new System.Drawing.Point(8, 158);
			this.SourceColumnLabel.Name = "lbSourceColumn";
			this.SourceColumnLabel.Size = new System.Drawing.Size(78, 13);
			this.SourceColumnLabel.TabIndex = 12;
			this.SourceColumnLabel.Text = "Source Column";
			// 
			// SourceVersionLabel
			// 
			this.SourceVersionLabel.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.SourceVersionLabel.AutoSize = true;
			this.SourceVersionLabel.Location = new System.Drawing.Point(152, 159);
			this.SourceVersionLabel.Name = "lbSourceVersion";
			this.SourceVersionLabel.Size = new System.Drawing.Size(78, 13);
			this.SourceVersionLabel.TabIndex = 14;
			this.SourceVersionLabel.Text = "Source Version";
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.miAdd,
									  this.miEdit,
									  this.miDelete,
									  this.miSeparator,
									  this.miMoveUp,
									  this.miMoveDown});
			this.contextMenu1.Popup	+= new EventHandler(contextMenu1_Popup);
			// 
			// miAdd
			// 
			this.miAdd.Index = 0;
			this.miAdd.Text = "Add";
			this.miAdd.Click += new System.EventHandler(this.miAdd_Click);
			// 
			// miEdit
			// 
			this.miEdit.Index = 1;
			this.miEdit.Text = "Edit";
			this.miEdit.Click += new System.EventHandler(this.miEdit_Click);
			// 
			// miDelete
			// 
			this.miDelete.Index = 2;
			this.miDelete.Text = "Remove";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miSeparator
			// 
			this.miSeparator.Index = 3;
			this.miSeparator.Text = "-";
			// 
			// miMoveUp
			// 
			this.miMoveUp.Index = 4;
			this.miMoveUp.Text = "Move Up";
			this.miMoveUp.Click += new System.EventHandler(this.miMoveUp_Click);
			// 
			// miMoveDown
			// 
			this.miMoveDown.Index = 5;
			this.miMoveDown.Text = "Move Down";
			this.miMoveDown.Click += new System.EventHandler(this.miMoveDown_Click);
			// 
			// ParametersFrame
			// 
			this.Controls.Add(this.btMoveDown);
			this.Controls.Add(this.btMoveUp);
			this.Controls.Add(this.ParametersList);
			this.Controls.Add(this.RemoveButton);
			this.Controls.Add(this.AddButton);
			this.Controls.Add(this.DetailsGroupBox);
			this.Controls.Add(this.ParameterNameLabel);
			this.Name = "ParametersFrame";
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ParametersFrame_MouseUp);
			this.DetailsGroupBox.ResumeLayout(false);
			this.DetailsGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
	}

		/// <summary>
		/// A selection change raises this once for deselecting the old item and again for selecting
		/// the new one. The early return skips the in-between empty state, so the previous button
		/// states stay until the new item arrives. On an empty list the method runs on and disables
		/// the buttons.
		/// </summary>
		private void lvParamName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ((SelectedParamIndex == -1) && (ParametersList.Items.Count > 0))
				return;
			if (SelectedParamIndex != -1)
				SelectedParameterChanged(SelectedParamIndex);
			btMoveUp.Enabled = EditableCollection && SelectedParamIndex > 0;
			// Example with 3 items: index 0 disables Move Up, and index 2 disables Move Down.
			btMoveDown.Enabled = EditableCollection && ((SelectedParamIndex >= 0) && (SelectedParamIndex < ParametersList.Items.Count - 1));
			RemoveButton.Enabled = EditableCollection && (SelectedParamIndex >= 0);
			if (FReadOnly)
			{
				btMoveUp.Enabled = false;
				btMoveDown.Enabled = false;
				RemoveButton.Enabled = false;
				SizeTextBox.Enabled = false;
				SizeLabel.Enabled = false;
			}
		}
		
		/// <summary>
		/// After the type is set, the current text is assigned to Value again, or null if the text
		/// is empty. Disabled text is not written. Any exception from that setter clears both the
		/// value and the box.
		/// </summary>
		private void cbDataType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (isUpdating) return;
			IDataParameter param = SelectedParameter;
			Enum dbType = (Enum)cbDataType.Items[cbDataType.SelectedIndex];
			SetDbType(SelectedParamIndex, dbType);
			try
			{
				if (ValueTextBox.Text == "")
				param.Value = null;
				else
				if (ValueTextBox.Enabled)
					param.Value = ValueTextBox.Text;
			}
			catch
			{
				param.Value = null;
				ValueTextBox.Text = "";
			}
			ParameterDbTypeChanged(dbType);
			NullValueCheckBox.Checked = Utils.IsNull(param.Value);
			Modified = true;
		}
		
		/// <summary>
		/// The value can be edited only for Input or InputOutput parameters. Without a selection
		/// the last loaded parameter decides, and the result is true if there was none.
		/// </summary>
		private bool EnabledEditing
		{
			get
			{
				if (SelectedParameter != null)
					return (SelectedParameter.Direction == ParameterDirection.Input) || (SelectedParameter.Direction == ParameterDirection.InputOutput);
				else 
					return ((LastSelectedParameter == null) || ((LastSelectedParameter.Direction == ParameterDirection.Input) || (LastSelectedParameter.Direction == ParameterDirection.InputOutput)));
			}
		}
		
		/// <summary>
		/// Combines the caller's flag with EnabledEditing, and read-only mode forces everything
		/// off.
		/// </summary>
		private void UpdateDataEnabled(bool enabled)
		{
			bool ena = enabled && EnabledEditing;
			if (FReadOnly)
				ena = false;
			this.ValueTextBox.Enabled = ena;
			this.ValueLabel.Enabled = ena;
			this.ValueEditButton.Enabled = ena;
			this.NullValueCheckBox.Enabled = ena;
			this.NullMappingCheckBox.Enabled = ena;
		}

		private void cbDirection_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (isUpdating) return;
			// Assumes a selected parameter. With an empty list the combo is disabled by
			// EnableControls.
			SelectedParameter.Direction = (ParameterDirection)DirectionComboBox.Items[DirectionComboBox.SelectedIndex];
			this.UpdateDataEnabled(EnabledEditing);
			Modified = true;
		}

		/// <summary>
		/// Typing only unchecks Null Value; the parameter value is written later by edValue_Leave.
		/// </summary>
		private void edValue_TextChanged(object sender, System.EventArgs e)
		{
			if (isUpdating) return;
			if (NullValueCheckBox.Checked)
			if (ValueTextBox.Text != "")
				NullValueCheckBox.Checked = false;
			Modified = true;
		}

		/// <summary>
		/// Empty text stores null; any other text is stored as the string itself, with no
		/// conversion here. GetFromControls also calls this.
		/// </summary>
		private void edValue_Leave(object sender, System.EventArgs e)
		{
			if (ValueTextBox.Text == "")
				SelectedParameter.Value = null;
			else
				SelectedParameter.Value = ValueTextBox.Text;
		}

		/// <summary>
		/// Only checking the box acts: it sets Value to null and reloads the details from that
		/// value. Unchecking leaves the value unchanged until text is typed.
		/// </summary>
		private void chkNull_Click(object sender, System.EventArgs e)
		{
			if (NullValueCheckBox.Checked)
			{
				SelectedParameter.Value = null;
				SelectedParameterChanged(SelectedParamIndex);
			}
		}

		private void OnDataTextChanged(object sender, System.EventArgs e)
		{
			if (isUpdating) return;
			Modified = true;
		}

		/// <summary>
		/// Empty text means 0. Text Convert.ToInt32 cannot parse reverts to the current size, where
		/// 0 shows as "0" and not as empty. Other errors, such as overflow or an exception from the
		/// Size setter, show a message box and keep the text.
		/// </summary>
		private void edSize_Leave(object sender, System.EventArgs e)
		{
			try
			{
				if (Utils.IsEmpty(SizeTextBox.Text))
					SelectedParameter.Size = 0;
				else
					SelectedParameter.Size = Convert.ToInt32(SizeTextBox.Text);
			}
			catch (FormatException)
			{
				SizeTextBox.Text = SelectedParameter.Size.ToString();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Written only on Leave, while OnDataTextChanged marks the frame modified on each
		/// keystroke.
		/// </summary>
		private void cbSourceColumn_Leave(object sender, System.EventArgs e)
		{
			if (SelectedParamIndex >= 0)
				SelectedParameter.SourceColumn = SourceColumnComboBox.Text;
		}

		private void cbSourceVersion_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (isUpdating) return;
			if (SelectedParamIndex >= 0)
				SelectedParameter.SourceVersion = (DataRowVersion)SourceVersionComboBox.SelectedItem;
			Modified = true;
		}

		/// <summary>
		/// Appends a parameter with a unique generated name, selects it, loads its details and
		/// starts a rename. EnableControls(true) is needed because the list may have been empty,
		/// with the details disabled.
		/// </summary>
		private void miAdd_Click(object sender, System.EventArgs e)
		{
			var param = FCommand.CreateParameter();
			param.ParameterName = GenerateParameterName();
			FCommand.Parameters.Add(param);
			ListViewItem item = ParametersList.Items.Add(param.ParameterName);
			
			EnableControls(true);
			btMoveUp.Enabled = FCommand.Parameters.Count > 1;

			item.Selected = true;
			item.Focused = true;

			SelectedParameterChanged(item.Index);

			// AfterLabelEdit validates the name the user types.
			item.BeginEdit();
			Modified = true;
		}

		/// <summary>
		/// Selects the previous parameter, or the new first one when the first was removed.
		/// Example: removing index 2 of 4 selects 1, and removing index 0 selects the next one, now
		/// at 0. Removing the last parameter rebuilds the empty state through FillControls.
		/// </summary>
		private void miDelete_Click(object sender, System.EventArgs e)
		{
			int saveIndex = SelectedParamIndex;
			FCommand.Parameters.RemoveAt(saveIndex);
			if (FCommand.Parameters.Count > 0)
			{
				ParametersList.Items.RemoveAt(saveIndex);
				if (saveIndex > 0)
					SelectedParamIndex = saveIndex - 1;
				else
					SelectedParamIndex = saveIndex;
			}
			else
				FillControls();
			Modified = true;
		}

		/// <summary>
		/// Requires an index above 0, which the button and menu states ensure. Example at index 2:
		/// the parameter is reinserted at 1, the new list item at 1 pushes the old one to 3, and
		/// RemoveAt(3) drops it.
		/// </summary>
		private void miMoveUp_Click(object sender, System.EventArgs e)
		{
			IDataParameter param = SelectedParameter;
			int index = SelectedParamIndex;
			FCommand.Parameters.Remove(param);
			FCommand.Parameters.Insert(index - 1, param);
			ParametersList.Items.Insert(index - 1, param.ParameterName);
			ParametersList.Items.RemoveAt(index + 1);
			SelectedParamIndex = index - 1;
			Modified = true;
		}

		/// <summary>
		/// Example at index 1: the new item goes in at 3, after the next item at 2. Removing the
		/// old item at 1 shifts the new one to 2, which is index+1.
		/// </summary>
		private void miMoveDown_Click(object sender, System.EventArgs e)
		{
			IDataParameter param = SelectedParameter;
			int index = SelectedParamIndex;
			FCommand.Parameters.Remove(param);
			FCommand.Parameters.Insert(index + 1, param);
			ParametersList.Items.Insert(index + 2, param.ParameterName);
			ParametersList.Items.RemoveAt(index);
			SelectedParamIndex = index + 1;
			Modified = true;
		}

		/// <summary>
		/// A click inside the list's bounds that hits no item selects the last item, so clicking
		/// the blank space below the items keeps a selection. The hit test converts the cursor
		/// position into list coordinates.
		/// </summary>
		private void ParametersFrame_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Y < ParametersList.Height + ParametersList.Top) && (e.Y > ParametersList.Top) &&
				(e.X < ParametersList.Width + ParametersList.Left) && (e.X > ParametersList.Left) &&
				(ParametersList.Items.Count > 0))
			{
				Point pt = ParametersList.PointToClient(Cursor.Position);
				if (ParametersList.GetItemAt(pt.X, pt.Y) == null)
					SelectedParamIndex = ParametersList.Items.Count - 1;
			}
		}

		/// <summary>
		/// An empty label cancels the edit, and a name already in the collection is rejected with a
		/// warning. The ListView itself updates the item text only when the edit is not cancelled.
		/// </summary>
		private void lvParamName_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (Utils.IsEmpty(e.Label))
			{
				e.CancelEdit = true;
				return;
			}
			if (FCommand.Parameters.IndexOf(e.Label) != -1)
			{
				MessageBox.Show(String.Format(ParamAlreadyExistMessage, e.Label), ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.CancelEdit = true;
				return;
			}
			((IDataParameter)FCommand.Parameters[e.Item]).ParameterName = e.Label;
			Modified = true;
		}

		/// <summary>
		/// Delete and Insert go through the buttons, so they follow the same enabled state and
		/// handlers.
		/// </summary>
		private void lvParamName_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2 && SelectedParamIndex >= 0 && ParametersList.LabelEdit)
			{
				ParametersList.Items[SelectedParamIndex].BeginEdit();
				e.Handled = true;
				return;
			}
			if (e.KeyCode == Keys.Delete && RemoveButton.Enabled)
			{
				RemoveButton.PerformClick();
				e.Handled = true;
				return;
			}
			if (e.KeyCode == Keys.Insert && AddButton.Enabled)
			{
				AddButton.PerformClick();
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Menu items copy the button states at the moment the menu opens.
		/// </summary>
		private void contextMenu1_Popup(object sender, EventArgs e)
		{
			miEdit.Enabled = SelectedParamIndex >= 0;
			miDelete.Enabled = miEdit.Enabled;
			miMoveDown.Enabled = btMoveDown.Enabled;
			miMoveUp.Enabled = btMoveUp.Enabled;
			if (FReadOnly)
			{
				miEdit.Enabled = false;
				miDelete.Enabled = false;
				miMoveDown.Enabled = false;
				miMoveUp.Enabled = false;
			}
		}

		private void miEdit_Click(object sender, System.EventArgs e)
		{
			ParametersList.Items[SelectedParamIndex].BeginEdit();
		}

		/// <summary>
		/// On OK only the value box is refreshed from the parameter; the other details are not
		/// reloaded.
		/// </summary>
		private void btValue_Click(object sender, EventArgs e)
		{
			using (ParameterValueEditorForm dialog = (ParameterValueEditorForm)CreateParamValueEditor())
			{
				dialog.Parameter = SelectedParameter;
				if (dialog.ShowDialog() == DialogResult.OK)
					DisplayValue(SelectedParameter);
			}
		}

		/// <summary>
		/// Focusing the list raises Leave on a focused editor, so its text is written to the
		/// parameter.
		/// </summary>
		private void lvParamNames_MouseDown(object sender, MouseEventArgs e)
		{
			ParametersList.Select();
		}

		/// <summary>
		/// Turning read-only on disables everything. Turning it off re-enables only Add, text
		/// editing and renaming; other controls get their state back from the next FillControls or
		/// selection change.
		/// </summary>
		public bool ReadOnly
		{
			get { return FReadOnly; }
			set 
			{
				FReadOnly = value;
				if (FReadOnly)
				{
					AddButton.Enabled = false;
					RemoveButton.Enabled = false;
					btMoveUp.Enabled = false;
					btMoveDown.Enabled = false;
					SourceVersionComboBox.Enabled = false;
					SourceColumnComboBox.Enabled = false;
					SizeTextBox.ReadOnly = true;
					NullValueCheckBox.Enabled = false;
					ValueTextBox.ReadOnly = true;
					DirectionComboBox.Enabled = false;
					cbDataType.Enabled = false;
					miAdd.Enabled = false;
					miEdit.Enabled = false;
					miDelete.Enabled = false;
					miMoveUp.Enabled = false;
					miMoveDown.Enabled = false;
					ParametersList.LabelEdit = false;
				}
				else
				{
					SizeTextBox.ReadOnly = false;
					ValueTextBox.ReadOnly = false;
					AddButton.Enabled = true;
					miAdd.Enabled = true;
					ParametersList.LabelEdit = true;
				}

			}
		}

		/// <summary>
		/// Only DbParameterBase parameters carry the null-mapping flag; other parameters are left
		/// unchanged.
		/// </summary>
		private void cbIsNullMapping_CheckedChanged(object sender, EventArgs e)
		{
			if (isUpdating) return;
			if (SelectedParameter as DbParameterBase != null)
				(SelectedParameter as DbParameterBase).SourceColumnNullMapping = NullMappingCheckBox.Checked;
		}

	}
}
