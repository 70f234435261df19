using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Common.Design
{
	public abstract  class ParametersFrame : EditorFrame
	{
		private Button MoveDownButton;
		private Button MoveUpButton;
		public ListView ParamListView;
		protected Button RemoveButton;
		protected Button AddButton;
		private ColumnHeader ParamNameColumn;
		protected Label ParamNameLabel;
		protected GroupBox ParamGroup;
		protected TextBox ValueTextBox;
		protected ComboBox DirectionCombo;
		private ComboBox DataTypeCombo;
		protected CheckBox NullValueCheck;
		protected TextBox SizeTextBox;
		protected Label ValueLabel;
		private Label DataTypeLabel;
		protected Label DirectionLabel;
		private ContextMenu ParamContextMenu;
		private MenuItem AddMenuItem;
		private MenuItem EditMenuItem;
		private MenuItem RemoveMenuItem;
		private MenuItem SeparatorMenuItem;
		private MenuItem MoveUpMenuItem;
		private MenuItem MoveDownMenuItem;
		private IContainer components;
		private const string DefaultParameterBaseName = "Param";
		private IDbCommand command;
		private ImageList images;

		private bool editableCollection = true;
		private int lastSelectedIndex = -1;
		private const string DuplicateNameMessage = "Parameter with name '{0}' already exists.";
		private const string ErrorCaption = "Error";
		protected Button ValueEditButton;
		protected CheckBox IsNullMappingCheck;
		public Label SourceVersionLabel;
		public Label SourceColumnLabel;
		public ComboBox SourceVersionCombo;
		public ComboBox SourceColumnCombo;
		protected Label SizeLabel;
		protected bool updatingControls = false;
		private bool readOnly;

		public ParametersFrame()
		{
			InitializeComponent();
			InitializeDbTypeCombo();
		}

		public virtual void InitializeForWebEnvironment()
		{
			DataTypeCombo.Items.Clear();
			DirectionCombo.Items.Clear();
			SourceVersionCombo.Items.Clear();
			InitializeDbTypeCombo();
			DirectionCombo.Visible = true;
			DirectionLabel.Visible = true;
			SourceVersionCombo.Visible = false;
			SourceColumnLabel.Visible = false;
			SourceColumnCombo.Visible = false;
			SourceVersionLabel.Visible = false;
			IsNullMappingCheck.Visible = false;
			NullValueCheck.Visible = false;
			ValueLabel.Text = "Default Value";
		}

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
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose (disposing);
		}

		private void InitializeDbTypeCombo()
		{
			Array a;
			a = GetDbTypeValues();
			for (int i = 0; i < a.Length; i++)
				DataTypeCombo.Items.Add(a.GetValue(i));

			a = GetParameterDirection();
			for (int i = 0; i < a.Length; i++)
				DirectionCombo.Items.Add(a.GetValue(i));

            a = Enum.GetValues(typeof(DataRowVersion));
			for (int i = 0; i < a.Length; i++)
				SourceVersionCombo.Items.Add(a.GetValue(i));
		}

		public IDbCommand Command
		{
			get
			{
				return command;
			}
			set
			{
				command = value;
			}
		}

		public IDbDataParameter this [int index]
		{
			get
			{
				if(command != null)
					return (IDbDataParameter)command.Parameters[index];
				else
					return null;	
			}			
		}

		public IDbDataParameter SelectedParameter
		{
			get
			{
				if(ParamListView.SelectedIndices.Count > 0)
					return this [ParamListView.SelectedIndices[0]];
				else
					return null;
			}
		}

		public IDbDataParameter LastSelectedParameter
		{
			get
			{
				if(command != null && lastSelectedIndex < command.Parameters.Count && lastSelectedIndex > -1)
					return this [lastSelectedIndex];
				else
					return null;	
			}			
		}

		public int SelectedParamIndex
		{
			get
			{
				if(ParamListView.SelectedIndices.Count > 0)
					return ParamListView.SelectedIndices[0];
				else
					return -1;
			}
			set
			{
				ParamListView.SelectedItems.Clear();
				if(value != -1)
				{
					ParamListView.Items[value].Selected = true;
					ParamListView.Items[value].Focused = true;
				}				
			}
		}

		protected virtual Enum GetDbType(int paramIndex)
		{
			return (Enum)this [paramIndex].DbType;
		}

		protected virtual void SetDbType(int paramIndex, Enum dbType)
		{
			this [paramIndex].DbType = (DbType)dbType;
		}

		public bool EditableCollection
		{
			set
			{
				editableCollection = value;
				AddButton.Enabled = value;
				ParamListView.LabelEdit = value;
				if (readOnly)
				{
					AddButton.Enabled = false;
					ParamListView.LabelEdit = false;
				}

				if (value)
					ParamListView.ContextMenu = ParamContextMenu;
				else
					ParamListView.ContextMenu = null;
			}
			get
			{
				return editableCollection;
			}
		}

		public override void FillControls()
		{
			int oldIndex = SelectedParamIndex;

			ParamListView.Items.Clear();

			bool parametersExist = (command.Parameters.Count > 0);

			EnableControls(parametersExist); 
			RemoveButton.Enabled = (parametersExist && EditableCollection);
			if (readOnly)
			{
				RemoveButton.Enabled = false;
			}

			if (parametersExist)
			{
				for (int i = 0; i < command.Parameters.Count; i++)
				{
					ParamListView.Items.Add(this [i].ParameterName);
				}

				if (oldIndex >= 0 && oldIndex < command.Parameters.Count)
					SelectedParamIndex = oldIndex;
				else
					SelectedParamIndex = 0;
			}
			else
			{
				updatingControls = true;
				try
				{
					ClearParameterControls();
				}
				finally
				{
					updatingControls = false;
				}
			}
		}

		protected virtual void ClearParameterControls()
		{
			DataTypeCombo.SelectedIndex = -1;
			DirectionCombo.SelectedIndex = -1;
			ValueTextBox.Text = "";
			SizeTextBox.Text = "";
			NullValueCheck.Checked = false;
			IsNullMappingCheck.Checked = false;
			SourceColumnCombo.Text = "";
			SourceVersionCombo.SelectedIndex = -1;
		}

		public override void GetFromControls()
		{
		}

		protected virtual void ParameterDbTypeChanged(Enum dbType)
		{
			EnableEditing(EnabledEditing);
			ValueTextBox.Enabled = ((DbType)dbType != DbType.Object);
			ValueEditButton.Enabled = ValueTextBox.Enabled;
			ValueLabel.Enabled = ValueTextBox.Enabled;
			NullValueCheck.Enabled = ValueTextBox.Enabled;
			IsNullMappingCheck.Enabled = ValueTextBox.Enabled;
			
			SizeLabel.Enabled = false;
			SizeTextBox.Enabled = false;

			if (readOnly)
			{
				ValueTextBox.Enabled = false;
				ValueEditButton.Enabled = false;
				ValueLabel.Enabled = false;
				NullValueCheck.Enabled = false;
				IsNullMappingCheck.Enabled = false;

				SizeLabel.Enabled = false;
				SizeTextBox.Enabled = false;
			}
		}

		protected virtual void EnableControls(bool enable)
		{
			if (readOnly)
				enable = false;

			EnableEditing(EnabledEditing && enable);
			DataTypeCombo.Enabled = enable;
			DataTypeLabel.Enabled = enable;
			DirectionCombo.Enabled = enable;
			DirectionLabel.Enabled = enable;

			SizeTextBox.Enabled = enable;
			SizeLabel.Enabled = enable;

			RemoveButton.Enabled = enable;
			MoveUpButton.Enabled = enable;
			MoveDownButton.Enabled = enable;

			SourceColumnCombo.Enabled = enable;
			SourceColumnLabel.Enabled = enable;
			SourceVersionCombo.Enabled = enable;
			SourceVersionLabel.Enabled = enable;
		}

		protected virtual void SelectedParameterChanged(int index)
		{
			updatingControls = true;
			lastSelectedIndex = index;
			try
			{
				DataTypeCombo.SelectedIndex = DataTypeCombo.Items.IndexOf(GetDbType(index));
				EnableEditing(EnabledEditing);
				ParameterDbTypeChanged(GetDbType(index));

				DirectionCombo.SelectedIndex = DirectionCombo.Items.IndexOf(this [index].Direction);
				DisplayValue(this [index]);

				if (this [index].Size == 0)
				{
					SizeTextBox.Text = "";
				}
				else
				{
					SizeTextBox.Text = this [index].Size.ToString();
				}

				if (NullValueCheck.Enabled || ReadOnly)
					NullValueCheck.Checked = Utils.IsNull(this [index].Value);
				else
					NullValueCheck.Checked = false;
				IsNullMappingCheck.Checked = ((DbParameterBase)this [index]).SourceColumnNullMapping;
				SourceColumnCombo.Text = this [index].SourceColumn;
				SourceVersionCombo.SelectedItem = this [index].SourceVersion;

				EnableEditing(EnabledEditing && ValueTextBox.Enabled);
			}
			finally
			{
				updatingControls = false;
			}
		}

		protected  virtual Form CreateParamValueEditor()
		{
			return new ParameterValueEditorForm(this);
		}

		protected virtual string GetParameterBaseName()
		{
			return DefaultParameterBaseName;
		}

		private string GenerateParameterName()
		{
			bool found;
			int num = 1;
			int i;
			do
			{
				found = false;
				for (i = 0; i < command.Parameters.Count; i++)
				{
					if (this [i].ParameterName == GetParameterBaseName() + num.ToString())
					{
						found = true;
						num++;
						break;
					}
				}
			}
			while (found);

			return GetParameterBaseName() + num.ToString();
		}

		protected virtual void DisplayValue(IDbDataParameter parameter)
		{
			object value = parameter.Value;
			if (Utils.IsNull(value))
			{
				ValueTextBox.Text = string.Empty;
				return;
			}

			if (value.GetType().IsArray)
			{
				System.Text.StringBuilder result = new System.Text.StringBuilder(256);
				object element;
				for (int i = 0; i < ((Array)value).Length; i++)
				{
					element = ((Array)value).GetValue(i);
					if (Utils.IsNull(element))
						result.Append("(null)");
					else
						result.Append(element.ToString());
					result.Append("; ");
				}
				ValueTextBox.Text = result.ToString();
				return;
			}

			ValueTextBox.Text = value.ToString();
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersFrame));
            this.MoveDownButton = new System.Windows.Forms.Button();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.MoveUpButton = new System.Windows.Forms.Button();
            this.ParamListView = new System.Windows.Forms.ListView();
            this.ParamNameColumn = new System.Windows.Forms.ColumnHeader();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.ParamNameLabel = new System.Windows.Forms.Label();
            this.ParamGroup = new System.Windows.Forms.GroupBox();
            this.IsNullMappingCheck = new System.Windows.Forms.CheckBox();
            this.ValueEditButton = new System.Windows.Forms.Button();
            this.SourceVersionCombo = new System.Windows.Forms.ComboBox();
            this.SourceColumnCombo = new System.Windows.Forms.ComboBox();
            this.SizeTextBox = new System.Windows.Forms.TextBox();
            this.NullValueCheck = new System.Windows.Forms.CheckBox();
            this.ValueTextBox = new System.Windows.Forms.TextBox();
            this.DirectionCombo = new System.Windows.Forms.ComboBox();
            this.DataTypeCombo = new System.Windows.Forms.ComboBox();
            this.DataTypeLabel = new System.Windows.Forms.Label();
            this.DirectionLabel = new System.Windows.Forms.Label();
            this.ValueLabel = new System.Windows.Forms.Label();
            this.SizeLabel = new System.Windows.Forms.Label();
            this.SourceColumnLabel = new System.Windows.Forms.Label();
            this.SourceVersionLabel = new System.Windows.Forms.Label();
            this.ParamContextMenu = new System.Windows.Forms.ContextMenu();
            this.AddMenuItem = new System.Windows.Forms.MenuItem();
            this.EditMenuItem = new System.Windows.Forms.MenuItem();
            this.RemoveMenuItem = new System.Windows.Forms.MenuItem();
            this.SeparatorMenuItem = new System.Windows.Forms.MenuItem();
            this.MoveUpMenuItem = new System.Windows.Forms.MenuItem();
            this.MoveDownMenuItem = new System.Windows.Forms.MenuItem();
            this.ParamGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // btMoveDown
            // 
            this.MoveDownButton.Enabled = false;
            this.MoveDownButton.ImageIndex = 1;
            this.MoveDownButton.ImageList = this.images;
            this.MoveDownButton.Location = new System.Drawing.Point(169, 52);
            this.MoveDownButton.Name = "btMoveDown";
            this.MoveDownButton.Size = new System.Drawing.Size(23, 23);
            this.MoveDownButton.TabIndex = 17;
            this.MoveDownButton.TabStop = false;
            this.MoveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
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
            this.MoveUpButton.Enabled = false;
            this.MoveUpButton.ImageIndex = 0;
            this.MoveUpButton.ImageList = this.images;
            this.MoveUpButton.Location = new System.Drawing.Point(169, 24);
            this.MoveUpButton.Name = "btMoveUp";
            this.MoveUpButton.Size = new System.Drawing.Size(23, 23);
            this.MoveUpButton.TabIndex = 16;
            this.MoveUpButton.TabStop = false;
            this.MoveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // lvParamName
            // 
            this.ParamListView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left))));
            this.ParamListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ParamNameColumn});
            this.ParamListView.FullRowSelect = true;
            this.ParamListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.ParamListView.HideSelection = false;
            this.ParamListView.Location = new System.Drawing.Point(8, 24);
            this.ParamListView.MultiSelect = false;
            this.ParamListView.Name = "lvParamName";
            this.ParamListView.Size = new System.Drawing.Size(152, 160);
            this.ParamListView.TabIndex = 11;
            this.ParamListView.UseCompatibleStateImageBehavior = false;
            this.ParamListView.View = System.Windows.Forms.View.Details;
            this.ParamListView.SelectedIndexChanged += new System.EventHandler(this.lvParamName_SelectedIndexChanged);
            this.ParamListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvParamName_AfterLabelEdit);
            this.ParamListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ParametersPage_MouseUp);
            this.ParamListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvParams_MouseDown);
            this.ParamListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvParamName_KeyUp);
            // 
            // ParamNameColumn
            // 
            this.ParamNameColumn.Text = "Parameter Name";
            this.ParamNameColumn.Width = 148;
            // 
            // btRemove
            // 
            this.RemoveButton.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left))));
            this.RemoveButton.BackColor = System.Drawing.SystemColors.Control;
            this.RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.RemoveButton.Location = new System.Drawing.Point(88, 195);
            this.RemoveButton.Name = "btRemove";
            this.RemoveButton.Size = new System.Drawing.Size(73, 23);
            this.RemoveButton.TabIndex = 13;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = false;
            this.RemoveButton.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // btAdd
            // 
            this.AddButton.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left))));
            this.AddButton.BackColor = System.Drawing.SystemColors.Control;
            this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddButton.Location = new System.Drawing.Point(8, 195);
            this.AddButton.Name = "btAdd";
            this.AddButton.Size = new System.Drawing.Size(73, 23);
            this.AddButton.TabIndex = 12;
            this.AddButton.Text = "Add";
            this.AddButton.UseVisualStyleBackColor = false;
            this.AddButton.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // lbParameterName
            // 
            this.ParamNameLabel.AutoSize = true;
            this.ParamNameLabel.Location = new System.Drawing.Point(8, 8);
            this.ParamNameLabel.Name = "lbParameterName";
            this.ParamNameLabel.Size = new System.Drawing.Size(87, 13);
            this.ParamNameLabel.TabIndex = 15;
            this.ParamNameLabel.Text = "Parameter Name";
            // 
            // panel1
            // 
            this.ParamGroup.Anchor = ((AnchorStyles)((((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)))));
            this.ParamGroup.Controls.Add(this.IsNullMappingCheck);
            this.ParamGroup.Controls.Add(this.ValueEditButton);
            this.ParamGroup.Controls.Add(this.SourceVersionCombo);
            this.ParamGroup.Controls.Add(this.SourceColumnCombo);
            this.ParamGroup.Controls.Add(this.SizeTextBox);
            this.ParamGroup.Controls.Add(this.NullValueCheck);
            this.ParamGroup.Controls.Add(this.ValueTextBox);
            this.ParamGroup.Controls.Add(this.DirectionCombo);
            this.ParamGroup.Controls.Add(this.DataTypeCombo);
            this.ParamGroup.Controls.Add(this.DataTypeLabel);
            this.ParamGroup.Controls.Add(this.DirectionLabel);
            this.ParamGroup.Controls.Add(this.ValueLabel);
            this.ParamGroup.Controls.Add(this.SizeLabel);
            this.ParamGroup.Controls.Add(this.SourceColumnLabel);
            this.ParamGroup.Controls.Add(this.SourceVersionLabel);
            this.ParamGroup.Location = new System.Drawing.Point(201, 8);
            this.ParamGroup.Name = "panel1";
            this.ParamGroup.Size = new System.Drawing.Size(272, 212);
            this.ParamGroup.TabIndex = 14;
            this.ParamGroup.TabStop = false;
            // 
            // cbIsNullMapping
            // 
            this.IsNullMappingCheck.Location = new System.Drawing.Point(8, 133);
            this.IsNullMappingCheck.Name = "cbIsNullMapping";
            this.IsNullMappingCheck.Size = new System.Drawing.Size(124, 24);
            this.IsNullMappingCheck.TabIndex = 9;
            this.IsNullMappingCheck.Text = "Is Null Mapping";
            this.IsNullMappingCheck.CheckedChanged += new System.EventHandler(this.cbIsNullMapping_CheckedChanged);
            // 
            // btValue
            // 
            this.ValueEditButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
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
            // cbSourceVersion
            // 
            this.SourceVersionCombo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.SourceVersionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SourceVersionCombo.Location = new System.Drawing.Point(152, 175);
            this.SourceVersionCombo.Name = "cbSourceVersion";
            this.SourceVersionCombo.Size = new System.Drawing.Size(110, 21);
            this.SourceVersionCombo.TabIndex = 15;
            this.SourceVersionCombo.SelectedIndexChanged += new System.EventHandler(this.cbSourceVersion_SelectedIndexChanged);
            // 
            // cbSourceColumn
            // 
            this.SourceColumnCombo.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right))));
            this.SourceColumnCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.SourceColumnCombo.Location = new System.Drawing.Point(8, 175);
            this.SourceColumnCombo.Name = "cbSourceColumn";
            this.SourceColumnCombo.Size = new System.Drawing.Size(136, 21);
            this.SourceColumnCombo.TabIndex = 13;
            this.SourceColumnCombo.Leave += new System.EventHandler(this.cbSourceColumn_Leave);
            this.SourceColumnCombo.TextChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // edSize
            // 
            this.SizeTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.SizeTextBox.Enabled = false;
            this.SizeTextBox.Location = new System.Drawing.Point(152, 126);
            this.SizeTextBox.Name = "edSize";
            this.SizeTextBox.Size = new System.Drawing.Size(110, 21);
            this.SizeTextBox.TabIndex = 11;
            this.SizeTextBox.TextChanged += new System.EventHandler(this.OnControlChanged);
            this.SizeTextBox.Leave += new System.EventHandler(this.edSize_Leave);
            // 
            // cbNull
            // 
            this.NullValueCheck.Location = new System.Drawing.Point(8, 109);
            this.NullValueCheck.Name = "cbNull";
            this.NullValueCheck.Size = new System.Drawing.Size(96, 23);
            this.NullValueCheck.TabIndex = 8;
            this.NullValueCheck.Text = "Null Value";
            this.NullValueCheck.Click += new System.EventHandler(this.cbNull_Click);
            // 
            // edValue
            // 
            this.ValueTextBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right))));
            this.ValueTextBox.Location = new System.Drawing.Point(8, 79);
            this.ValueTextBox.Name = "edValue";
            this.ValueTextBox.Size = new System.Drawing.Size(222, 21);
            this.ValueTextBox.TabIndex = 6;
            this.ValueTextBox.TextChanged += new System.EventHandler(this.edValue_TextChanged);
            this.ValueTextBox.Leave += new System.EventHandler(this.edValue_Leave);
            // 
            // cbDirection
            // 
            this.DirectionCombo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.DirectionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DirectionCombo.DropDownWidth = 72;
            this.DirectionCombo.Location = new System.Drawing.Point(152, 31);
            this.DirectionCombo.Name = "cbDirection";
            this.DirectionCombo.Size = new System.Drawing.Size(110, 21);
            this.DirectionCombo.TabIndex = 4;
            this.DirectionCombo.SelectedIndexChanged += new System.EventHandler(this.cbDirection_SelectedIndexChanged);
            // 
            // cbDataType
            // 
            this.DataTypeCombo.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right))));
            this.DataTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DataTypeCombo.DropDownWidth = 182;
            this.DataTypeCombo.Location = new System.Drawing.Point(8, 31);
            this.DataTypeCombo.Name = "cbDataType";
            this.DataTypeCombo.Size = new System.Drawing.Size(136, 21);
            this.DataTypeCombo.Sorted = true;
            this.DataTypeCombo.TabIndex = 2;
            this.DataTypeCombo.SelectedIndexChanged += new System.EventHandler(this.cbDataType_SelectedIndexChanged);
            // 
            // lbDataType
            // 
            this.DataTypeLabel.AutoSize = true;
            this.DataTypeLabel.Location = new System.Drawing.Point(8, 14);
            this.DataTypeLabel.Name = "lbDataType";
            this.DataTypeLabel.Size = new System.Drawing.Size(57, 13);
            this.DataTypeLabel.TabIndex = 1;
            this.DataTypeLabel.Text = "Data Type";
            // 
            // lbDirection
            // 
            this.DirectionLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.DirectionLabel.AutoSize = true;
            this.DirectionLabel.Location = new System.Drawing.Point(152, 15);
            this.DirectionLabel.Name = "lbDirection";
            this.DirectionLabel.Size = new System.Drawing.Size(49, 13);
            this.DirectionLabel.TabIndex = 3;
            this.DirectionLabel.Text = "Direction";
            // 
            // lbValue
            // 
            this.ValueLabel.AutoSize = true;
            this.ValueLabel.Location = new System.Drawing.Point(8, 62);
            this.ValueLabel.Name = "lbValue";
            this.ValueLabel.Size = new System.Drawing.Size(33, 13);
            this.ValueLabel.TabIndex = 5;
            this.ValueLabel.Text = "Value";
            // 
            // lbSize
            // 
            this.SizeLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.SizeLabel.AutoSize = true;
            this.SizeLabel.Location = new System.Drawing.Point(152, 111);
            this.SizeLabel.Name = "lbSize";
            this.SizeLabel.Size = new System.Drawing.Size(26, 13);
            this.SizeLabel.TabIndex = 10;
            this.SizeLabel.Text = "Size";
            // 
            // lbSourceColumn
            // 
            this.SourceColumnLabel.AutoSize = true;
            this.SourceColumnLabel.Location = new System.Drawing.Point(8, 158);
            this.SourceColumnLabel.Name = "lbSourceColumn";
            this.SourceColumnLabel.Size = new System.Drawing.Size(78, 13);
            this.SourceColumnLabel.TabIndex = 12;
            this.SourceColumnLabel.Text = "Source Column";
            // 
            // lbSourceVersion
            // 
            this.SourceVersionLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.SourceVersionLabel.AutoSize = true;
            this.SourceVersionLabel.Location = new System.Drawing.Point(152, 159);
            this.SourceVersionLabel.Name = "lbSourceVersion";
            this.SourceVersionLabel.Size = new System.Drawing.Size(78, 13);
            this.SourceVersionLabel.TabIndex = 14;
            this.SourceVersionLabel.Text = "Source Version";
            // 
            // ParamContextMenu
            // 
            this.ParamContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.AddMenuItem,
            this.EditMenuItem,
            this.RemoveMenuItem,
            this.SeparatorMenuItem,
            this.MoveUpMenuItem,
            this.MoveDownMenuItem});
            this.ParamContextMenu.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // AddMenuItem
            // 
            this.AddMenuItem.Index = 0;
            this.AddMenuItem.Text = "Add";
            this.AddMenuItem.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // EditMenuItem
            // 
            this.EditMenuItem.Index = 1;
            this.EditMenuItem.Text = "Edit";
            this.EditMenuItem.Click += new System.EventHandler(this.btEdit_Click);
            // 
            // RemoveMenuItem
            // 
            this.RemoveMenuItem.Index = 2;
            this.RemoveMenuItem.Text = "Remove";
            this.RemoveMenuItem.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // SeparatorMenuItem
            // 
            this.SeparatorMenuItem.Index = 3;
            this.SeparatorMenuItem.Text = "-";
            // 
            // MoveUpMenuItem
            // 
            this.MoveUpMenuItem.Index = 4;
            this.MoveUpMenuItem.Text = "Move Up";
            this.MoveUpMenuItem.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // MoveDownMenuItem
            // 
            this.MoveDownMenuItem.Index = 5;
            this.MoveDownMenuItem.Text = "Move Down";
            this.MoveDownMenuItem.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // ParametersFrame
            // 
            this.Controls.Add(this.MoveDownButton);
            this.Controls.Add(this.MoveUpButton);
            this.Controls.Add(this.ParamListView);
            this.Controls.Add(this.RemoveButton);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.ParamGroup);
            this.Controls.Add(this.ParamNameLabel);
            this.Name = "ParametersFrame";
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ParametersPage_MouseUp);
            this.ParamGroup.ResumeLayout(false);
            this.ParamGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void lvParamName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedParamIndex == -1 && ParamListView.Items.Count > 0)
			{
				return;
			}

			if (SelectedParamIndex != -1)
				SelectedParameterChanged(SelectedParamIndex);

			MoveUpButton.Enabled = (EditableCollection && SelectedParamIndex > 0);
			MoveDownButton.Enabled = (EditableCollection && SelectedParamIndex >= 0 && SelectedParamIndex < ParamListView.Items.Count - 1);
			RemoveButton.Enabled = (EditableCollection && SelectedParamIndex >= 0);

			if (readOnly)
			{
				MoveUpButton.Enabled = false;
				MoveDownButton.Enabled = false;
				RemoveButton.Enabled = false;
				SizeTextBox.Enabled = false; 
				SizeLabel.Enabled = false;
			}
		}

		private void cbDataType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;

			IDataParameter prm = SelectedParameter;
			Enum dbType = (Enum)DataTypeCombo.Items[DataTypeCombo.SelectedIndex];
			SetDbType(SelectedParamIndex, dbType); 
			try
			{
				if (ValueTextBox.Text == "")
					prm.Value = null;
				else if (ValueTextBox.Enabled)
					prm.Value = ValueTextBox.Text;
			}
			catch
			{
				prm.Value = null;
				ValueTextBox.Text = "";
			}
			
			ParameterDbTypeChanged(dbType);
			NullValueCheck.Checked = Utils.IsNull(prm.Value);

			Modified = true;
		}

		private bool EnabledEditing
		{
			get
			{
				if (SelectedParameter != null)
					return (SelectedParameter.Direction == ParameterDirection.Input ||
						SelectedParameter.Direction == ParameterDirection.InputOutput);
				else
					return (LastSelectedParameter == null || 
						LastSelectedParameter.Direction == ParameterDirection.Input ||
						LastSelectedParameter.Direction == ParameterDirection.InputOutput);
			}
		}

		private void EnableEditing(bool enable)
		{
			enable = (enable && EnabledEditing);
			if (readOnly)
				enable = false;
			ValueTextBox.Enabled = enable;
			ValueLabel.Enabled = enable;
			ValueEditButton.Enabled = enable;
			NullValueCheck.Enabled = enable;
			IsNullMappingCheck.Enabled = enable;
		}

		private void cbDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;

			SelectedParameter.Direction = (ParameterDirection)DirectionCombo.Items[DirectionCombo.SelectedIndex];
			
			EnableEditing(EnabledEditing);

			Modified = true;
		}

		private void edValue_TextChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;
			
			if (NullValueCheck.Checked && ValueTextBox.Text != "")
                NullValueCheck.Checked = false;

			Modified = true;
		}

		private void edValue_Leave(object sender, EventArgs e)
		{
			if (ValueTextBox.Text == "")
				SelectedParameter.Value = null;
			else
				SelectedParameter.Value = ValueTextBox.Text;
		}
		private void cbNull_Click(object sender, EventArgs e)
		{
			if (NullValueCheck.Checked)
			{
				SelectedParameter.Value = null;
				SelectedParameterChanged(SelectedParamIndex);
			}
		}

		private void OnControlChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;

			Modified = true;
		}

		private void edSize_Leave(object sender, EventArgs e)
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
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message,Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void cbSourceColumn_Leave(object sender, EventArgs e)
		{
			if (SelectedParamIndex >= 0)
				SelectedParameter.SourceColumn = SourceColumnCombo.Text;
		}

		private void cbSourceVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;

			if (SelectedParamIndex >= 0)
				SelectedParameter.SourceVersion = (DataRowVersion)SourceVersionCombo.SelectedItem;
			
			Modified = true;
		}

		private void btAdd_Click(object sender, EventArgs e)
		{
			IDataParameter prm = command.CreateParameter();
			prm.ParameterName = GenerateParameterName();

			command.Parameters.Add(prm);

			ListViewItem item = ParamListView.Items.Add(prm.ParameterName);

			EnableControls(true);
			MoveUpButton.Enabled = command.Parameters.Count > 1;

			item.Selected = true;
			item.Focused = true;

			SelectedParameterChanged(item.Index);
			item.BeginEdit();

			Modified = true;
		}

		private void btRemove_Click(object sender, EventArgs e)
		{
			int index = SelectedParamIndex;
			command.Parameters.RemoveAt(index);
			if (command.Parameters.Count > 0)
			{
				ParamListView.Items.RemoveAt(index);

				if (index > 0)
					SelectedParamIndex = index - 1;
				else
					SelectedParamIndex = index;
			}
			else
			{
				FillControls();
			}

			Modified = true;
		}

		private void MoveUpButton_Click(object sender, EventArgs e)
		{
			IDataParameter prm = SelectedParameter;
			int index = SelectedParamIndex;
			command.Parameters.Remove(prm);
			command.Parameters.Insert(index - 1, prm);
			ParamListView.Items.Insert(index - 1, prm.ParameterName);
			ParamListView.Items.RemoveAt(index + 1);
			SelectedParamIndex = index - 1;

			Modified = true;
		}

		private void MoveDownButton_Click(object sender, EventArgs e)
		{
			IDataParameter prm = SelectedParameter;
			int index = SelectedParamIndex;
			command.Parameters.Remove(prm);
			command.Parameters.Insert(index + 1, prm);
			ParamListView.Items.Insert(index + 2, prm.ParameterName);
			ParamListView.Items.RemoveAt(index);
			SelectedParamIndex = index + 1;

			Modified = true;
		}

		private void ParametersPage_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Y < ParamListView.Height + ParamListView.Top && e.Y > ParamListView.Top && e.X < ParamListView.Width + ParamListView.Left&& e.X > ParamListView.Left && ParamListView.Items.Count > 0)
			{
				System.Drawing.Point cur = ParamListView.PointToClient(System.Windows.Forms.Cursor.Position);
				if (ParamListView.GetItemAt(cur.X, cur.Y) == null)
					SelectedParamIndex = ParamListView.Items.Count - 1;
			}
		}

		private void lvParamName_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			if (Utils.IsEmpty(e.Label))
			{
				e.CancelEdit = true;
				return;
			}
			if (command.Parameters.IndexOf(e.Label) != -1)
			{
				MessageBox.Show(string.Format(DuplicateNameMessage, e.Label), ErrorCaption,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				e.CancelEdit = true;
			}
			else
			{
				((IDataParameter)command.Parameters[e.Item]).ParameterName = e.Label;
				Modified = true;
			}
		}

		private void lvParamName_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2 && SelectedParamIndex >= 0 && ParamListView.LabelEdit)
			{
				ParamListView.Items[SelectedParamIndex].BeginEdit();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete && RemoveButton.Enabled)
			{
				RemoveButton.PerformClick();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Insert && AddButton.Enabled)
			{
				AddButton.PerformClick();
				e.Handled = true;
			}
		}

		private void contextMenu1_Popup(object sender, EventArgs e)
		{
			EditMenuItem.Enabled = SelectedParamIndex >= 0;
			RemoveMenuItem.Enabled = EditMenuItem.Enabled; 
			MoveDownMenuItem.Enabled = MoveDownButton.Enabled;
			MoveUpMenuItem.Enabled = MoveUpButton.Enabled; 

			if (readOnly)
			{
				EditMenuItem.Enabled = false;
				RemoveMenuItem.Enabled = false;
				MoveDownMenuItem.Enabled = false;
				MoveUpMenuItem.Enabled = false;
			}
		}

		private void btEdit_Click(object sender, EventArgs e)
		{
			ParamListView.Items[SelectedParamIndex].BeginEdit();
		}

		private void btValue_Click(object sender, EventArgs e)
		{
			using (ParameterValueEditorForm editor = (ParameterValueEditorForm)CreateParamValueEditor())
			{
				editor.Parameter = SelectedParameter;
				if (editor.ShowDialog() == DialogResult.OK)
					DisplayValue(SelectedParameter);
			}
		}

		private void lvParams_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ParamListView.Select();
		}

		public bool ReadOnly
		{
			set
			{
				readOnly = value;
				if (readOnly)
				{
					AddButton.Enabled = false;
					RemoveButton.Enabled = false;
					MoveDownButton.Enabled = false;
					MoveUpButton.Enabled = false;
					SourceVersionCombo.Enabled = false;
					SourceColumnCombo.Enabled = false;
					SizeTextBox.ReadOnly = true;
					NullValueCheck.Enabled = false;
					ValueTextBox.ReadOnly = true;
					DirectionCombo.Enabled = false;
					DataTypeCombo.Enabled = false;
					AddMenuItem.Enabled = false;
					EditMenuItem.Enabled = false;
					RemoveMenuItem.Enabled = false;
					MoveUpMenuItem.Enabled = false;
					MoveDownMenuItem.Enabled = false;
					ParamListView.LabelEdit = false;
				}
				else
				{
					SizeTextBox.ReadOnly = false;
					ValueTextBox.ReadOnly = false;
					AddButton.Enabled = true;
					AddMenuItem.Enabled = true;
					ParamListView.LabelEdit = true;
				}
			}
			get
			{
				return readOnly;
			}
		}

		private void cbIsNullMapping_CheckedChanged(object sender, EventArgs e)
		{
			if (updatingControls)
				return;
			if (SelectedParameter is DbParameterBase)
				((DbParameterBase)SelectedParameter).SourceColumnNullMapping = IsNullMappingCheck.Checked;
		}
	}
}
