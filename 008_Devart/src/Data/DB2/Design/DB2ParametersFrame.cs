/*
 * Parameter-editing frame for DB2 commands. It maps the shared frame's type and direction controls
 * onto DB2Parameter.DB2Type and the four ParameterDirection values. It prefixes new parameter
 * names with "@" and enables the size field only for the eleven DB2Type values listed. Every
 * control stays disabled while the frame is read-only. InitializeComponent repositions inherited
 * controls and adds them to this frame.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.CodeDom;
using System.Windows.Forms;
using System.Data;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
  #region  DB2ParametersFrame

  internal class DB2ParametersFrame : ParametersFrame
  {
    private System.ComponentModel.IContainer components = null;

    #region ctor
    public DB2ParametersFrame()
    {
      InitializeComponent();
      // Moves the name label to the back of the z-order so it sits behind overlapping controls.
      lbParameterName.SendToBack();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion
    #region Overrides

    // attach a parameter name prefix to making a new parameter
    protected override string GetParameterBaseName()
    {
      const string PARAM_PREFIX = "@";
      // A base name X becomes "@X". That '@' is what DB2CommandTextFrame looks for when deciding
      // to regenerate parameters.
      return PARAM_PREFIX + base.GetParameterBaseName();
    }

    protected override Enum GetDbType(int paramIndex)
    {
      // Both accessors cast, so a parameter that is not a DB2Parameter throws
      // InvalidCastException.
      return (Enum)((DB2Parameter)Command.Parameters[paramIndex]).DB2Type;
    }

    protected override void SetDbType(int paramIndex, Enum dbType)
    {
      ((DB2Parameter)Command.Parameters[paramIndex]).DB2Type = (DB2Type)dbType;
    }

    protected override void EnableControls(bool enable)
    {
      // ReadOnly overrides the caller's request, so controls cannot be enabled while it is set.
      if (ReadOnly)
        enable = false;
      base.EnableControls(enable);
    }

    protected override Array GetParameterDirection()
    {
      return new object[]{ 
        ParameterDirection.Input,
        ParameterDirection.Output,
        ParameterDirection.InputOutput,
        ParameterDirection.ReturnValue
        };
    }

    protected override void ParameterDbTypeChanged(Enum dbType)
    {
      DB2Type type = (DB2Type)dbType;
      
      lbSize.Enabled = type == DB2Type.DBChar || type == DB2Type.DBVarChar || type == DB2Type.DBBinary ||
        type == DB2Type.DBCharBit || type == DB2Type.DBGraphic || type == DB2Type.DB2Block || type == DB2Type.DBVarcharBit
        || type == DB2Type.DB2Clob || type == DB2Type.DBVarGraphic || type == DB2Type.DBVargraphicBit || type == DB2Type.DB2Blob;
      // The size box follows the size label, so both toggle together whenever the type changes.
      edSize.Enabled = lbSize.Enabled;
    }

    protected override Array GetDbTypeValues()
    {
      // Every DB2Type value is offered, not only the sized ones.
      return Enum.GetValues(typeof(DB2Type));
    }
    #endregion

    private void InitializeComponent()
    {
      panel1.SuspendLayout();
      SuspendLayout();
      lvParamName.Size = new Size(152, 220);
      btRemove.Location = new Point(88, 254);
      btAdd.Location = new Point(8, 254);
      lbSourceVersion.TabIndex = 15;
      lbSourceColumn.TabIndex = 13;
      cbSourceVersion.TabIndex = 16;
      cbSourceColumn.TabIndex = 14;
      lbSize.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      lbSize.Location = new Point(152, 111);
      edSize.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      cbNull.Location = new Point(8, 115);
      lbValue.Location = new Point(8, 61);
      Controls.AddRange(new Control[] { btRemove, btAdd, lbParameterName, lvParamName, panel1 });
      Name = "DB2ParametersFrame";
      Size = new Size(481, 288);
      panel1.ResumeLayout(false);
      ResumeLayout(false);
    }
  }
  #endregion DB2ParametersFrame
}
