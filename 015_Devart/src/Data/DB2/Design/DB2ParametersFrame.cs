/*
 * Adapts the shared parameter editor frame to DB2Command parameters. It reads and writes
 * DB2Parameter.DB2Type through the base's index-based hooks, offers all DB2Type values and four
 * directions, and enables the size field only for types that take a length. InitializeComponent
 * runs in the constructor: it moves controls and sets tab indexes, then adds the controls to this
 * frame.
 */
using System.Data;
using System.Collections;
namespace Devart.Data.DB2.Design
{
    internal class DB2ParametersFrame : Devart.Common.Design.ParametersFrame
    {
        private System.ComponentModel.IContainer components;
        public DB2ParametersFrame()
        {
            InitializeComponent();
            // Runs after InitializeComponent has added ParamNameLabel to Controls, and moves the
            // label to the back of the z-order.
            ParamNameLabel.SendToBack();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prefixes the base name with '@', so generated parameter names start with "@".
        /// </summary>
        protected override string GetParameterBaseName()
        {
            return "@" + base.GetParameterBaseName();
        }

        /// <summary>
        /// Command.Parameters is indexed as an IList, and each entry is cast to DB2Parameter, so
        /// every entry must be one.
        /// </summary>
        protected override System.Enum GetDbType(int paramIndex)
        {
            return ((DB2Parameter)((IList)Command.Parameters)[paramIndex]).DB2Type;
        }

        protected override void SetDbType(int paramIndex, System.Enum dbType)
        {
            ((DB2Parameter)((IList)Command.Parameters)[paramIndex]).DB2Type = ((DB2Type)dbType);
        }

        /// <summary>
        /// In read-only mode the controls stay disabled, whatever value the caller passes.
        /// </summary>
        protected override void EnableControls(bool enable)
        {
            if (ReadOnly)
                enable = false;
            base.EnableControls(enable);
        }

        protected override System.Array GetParameterDirection()
        {
            return new object[] {
                ParameterDirection.Input,
                ParameterDirection.Output,
                ParameterDirection.InputOutput,
                ParameterDirection.ReturnValue
            };
        }

        /// <summary>
        /// Size is editable for the character, national character, graphic and binary types listed
        /// here and for Decimal; any other type disables it. The text box always follows the
        /// label's enabled state.
        /// </summary>
        protected override void ParameterDbTypeChanged(System.Enum dbType)
        {
            DB2Type type = (DB2Type)dbType;
            switch (type)
            {
                case DB2Type.Char:
                case DB2Type.VarChar:
                case DB2Type.LongVarChar:
                case DB2Type.LongVarCharForBitData:
                case DB2Type.Binary:
                case DB2Type.VarBinary:
                    SizeLabel.Enabled = true;
                    break;
                case DB2Type.NChar:
                case DB2Type.NVarChar:
                case DB2Type.LongNVarChar:
                    SizeLabel.Enabled = true;
                    break;
                case DB2Type.GraphicCharacter:
                case DB2Type.VarGraphicCharacter:
                    SizeLabel.Enabled = true;
                    break;
                default:
                    SizeLabel.Enabled = (type == DB2Type.Decimal);
                    break;
            }

            SizeTextBox.Enabled = SizeLabel.Enabled;
        }

        protected override System.Array GetDbTypeValues()
        {
            return System.Enum.GetValues(typeof(DB2Type));
        }

        private void InitializeComponent()
        {
            ParamGroup.SuspendLayout();
            SuspendLayout();
            //
            // ParamListView
            //
            ParamListView.Size = new System.Drawing.Size(152, 220);

            RemoveButton.Location = new System.Drawing.Point(88, 254);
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
            // SourceVersionCombo
            //
            SourceVersionCombo.TabIndex = 16;
            //
            // SourceColumnCombo
            //
            SourceColumnCombo.TabIndex = 14;
            //
            // SizeLabel
            //
            SizeLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            SizeLabel.Location = new System.Drawing.Point(152, 111);
            //
            // SizeTextBox
            //
            SizeTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            //
            // NullValueCheck
            //
            NullValueCheck.Location = new System.Drawing.Point(8, 115);
            //
            // ValueLabel
            //
            ValueLabel.Location = new System.Drawing.Point(8, 61);
            //
            // DB2ParametersFrame
            //
            Controls.AddRange(new System.Windows.Forms.Control[] { RemoveButton, AddButton, ParamNameLabel, ParamListView, ParamGroup });
            Name = "DB2ParametersFrame";
            Size = new System.Drawing.Size(481, 288);
            ParamGroup.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
