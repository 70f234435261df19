/*
 * Specializes ParametersFrame for DB2Parameter objects. Its overrides read and write the DB2Type
 * of the parameter at a list index of Command, supply the type and direction choices, and prefix
 * generated names with "@". They enable the size fields only for the character, binary, graphic
 * and XML type families.
 */
namespace Devart.Data.DB2.Design
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Drawing;
	using System.Windows.Forms;

	using global::Devart.Common.Design;

	internal class DB2ParametersFrame : ParametersFrame
	{
		private System.ComponentModel.IContainer components;

		public DB2ParametersFrame()
		{
			InitializeComponent();
			// Moves ParameterNameLabel to the back of the z-order, so controls that overlap it are
			// drawn on top of it.
			ParameterNameLabel.SendToBack();
		}

		/// <summary>
		/// Освобождение ресурсов, занятых компонентами.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		protected override string GetParameterBaseName()
		{
			// A base name of Param, for example, becomes @Param.
			return "@" + base.GetParameterBaseName();
		}

		protected override Enum GetDbType(int index)
		{
			// The index must be valid in Command.Parameters, and the entry must be a DB2Parameter,
			// or the cast throws.
			return (
			(DB2Parameter)Command.Parameters[index]).DB2Type;
		}

		protected override void SetDbType(int index, Enum dbType)
		{
			((DB2Parameter)Command.Parameters[index]).DB2Type = (DB2Type)dbType;
		}

		protected override void EnableControls(bool enable)
		{
			// ReadOnly overrides the argument, so a read-only frame keeps its controls disabled
			// even when enable is true.
			if (ReadOnly)
				enable = false;
			base.EnableControls(enable);
		}

		protected override Array GetParameterDirection()
		{
			// The four directions are offered in this order and returned as an object array.
			return new object[] { ParameterDirection.Input,
			ParameterDirection.Output,
			ParameterDirection.InputOutput,
			ParameterDirection.ReturnValue
			};
		}

		protected override void ParameterDbTypeChanged(Enum newDbType)
		{
			DB2Type dbType = (DB2Type)newDbType;
			// The nested switches test the fixed, variable-length and long variants in turn. Any
			// of them enables the size label, and every other DB2Type disables it.
			switch (dbType)
			{
				case DB2Type.Char:
				case DB2Type.Binary:
				case DB2Type.Graphic:
				case DB2Type.Xml:
				case DB2Type.BinaryXml:
					{
						SizeLabel.Enabled = true;
						break;
					}

				default:
					{
						switch (dbType)
						{
							case DB2Type.VarChar:
							case DB2Type.VarBinary:
							case DB2Type.VarGraphic:
								{
									SizeLabel.Enabled = true;
									break;
								}

							default:
								{
									switch (dbType)
									{
										case DB2Type.LongVarChar:
										case DB2Type.LongVarBinary:
										case DB2Type.LongVarGraphic:
											SizeLabel.Enabled = true;
											break;

										default:
											SizeLabel.Enabled = false;
											break;
									}
									break;
								}
						}
						break;
					}
			}

			// The text box follows the label, so both are enabled or disabled together.
			SizeTextBox.Enabled = SizeLabel.Enabled;
		}

		protected override Array GetDbTypeValues()
		{
			// Every DB2Type member is offered, sorted by its underlying value.
			return Enum.GetValues(typeof(DB2Type));
		}

		/// <summary>
		/// Only repositions, anchors and reorders the tab stops of inherited controls.
		/// SuspendLayout and ResumeLayout(false) batch these changes without forcing an immediate
		/// layout pass.
		/// </summary>
		private void InitializeComponent()
		{
			DetailsGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// ParametersList
			// 
			ParametersList.Size = new System.Drawing.Size(152, 220);
			// 
			// RemoveButton
			// 
			RemoveButton.Location = new System.Drawing.Point(88, 254);
			// 
			// AddButton
			// 
			AddButton.Location = new System.Drawing.Point(8, 254);
			// 
			// SourceVersionLabel
			// 
			SourceVersionLabel.TabIndex = 15;
			// 
			// SourceColumnLabel
			// 
			SourceColumnLabel.TabIndex = 13;
			// 
			// SourceVersionComboBox
			// 
			SourceVersionComboBox.TabIndex = 16;
			// 
			// SourceColumnComboBox
			// 
			SourceColumnComboBox.TabIndex = 14;
			// 
			// SizeLabel
			// 
			SizeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			SizeLabel.Location = new System.Drawing.Point(152, 111);
			// 
			// SizeTextBox
			// 
			SizeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// 
			// NullValueCheckBox
			// 
			NullValueCheckBox.Location = new System.Drawing.Point(8, 115);
			// 
			// ValueLabel
			// 
			ValueLabel.Location = new System.Drawing.Point(8, 61);
			// 
			// DB2ParametersFrame
			// 
			Controls.AddRange(new System.Windows.Forms.Control[] { RemoveButton, AddButton, ParameterNameLabel, ParametersList, DetailsGroupBox });
			Name = "DB2ParametersFrame";
			Size = new System.Drawing.Size(481, 288);
			DetailsGroupBox.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
