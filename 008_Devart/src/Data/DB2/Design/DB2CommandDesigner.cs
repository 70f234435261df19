/*
 * Supplies the DB2 pieces that the shared CommandDesigner base uses to edit a DB2Command at design
 * time: the editor form, parameter derivation through DB2CommandBuilder, a data adapter built
 * around the edited command, a connection helper service and the '@' parameter prefix. Initialize
 * runs the base setup first, then watches the Connection property and turns on Utils design mode.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;

using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
  internal class DB2CommandDesigner : CommandDesigner
  {
    protected override Form GetDesignerForm()
    {
      return new DB2CommandEditorForm();
    }

    public override void DeriveParameters(IDbCommand command)
    {
      // The cast throws InvalidCastException when the command is not a DB2Command.
      DB2CommandBuilder.DeriveParameters((DB2Command)command);
    }

    protected override IDbDataAdapter GetDataAdapter()
    {
      // If the designed component is not a DB2Command, the adapter is created with no command.
      DB2Command dB2Command = Component as DB2Command;
      if (dB2Command != null)
        return new DB2DataAdapter(dB2Command);
      return new DB2DataAdapter();
    }

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // DeclaredOnly limits the watched property to the Connection declared on DB2Command itself,
      // not an inherited one.
      eventMonitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(DB2Command), true,
        new PropertyInfo[] {typeof(DB2Command).GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)});
      Utils.DesignMode = true;
    }

    protected override object GetService(Type serviceType)
    {
      // Each request gets a new helper bound to this designer; all other services go to the base.
      if (serviceType == typeof(ConnectionHelperService))
        return new DB2ConnectionHelperService(this);
      return base.GetService(serviceType);
    }
    
    protected override char[] ParameterPrefixes
    {
      get { return new char[] { '@' }; }
    }
  }
}
