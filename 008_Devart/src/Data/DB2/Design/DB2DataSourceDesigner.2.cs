/*
 * Designs a DB2 data source on top of OleDBDataSourceDesigner. Its factory methods hand the base
 * new DB2 connections, commands, parameters, adapters and editor forms, so the shared logic works
 * with DB2 objects. The nested form reuses the DB2 data adapter editor, but takes its container
 * and title from the designer. Callers need unmanaged-code permission.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Security.Permissions;
using System.Windows.Forms;

using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
  [SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode)]
  internal class DB2DataSourceDesigner : OleDBDataSourceDesigner
  {
    private class DB2DataSourceEditorForm : DB2DataAdapterEditorForm
    {
      public DB2DataSourceEditorForm(IContainer container, string componentName)
        :base(true)
      {
        // Both fields are set before InitDataAdapter runs, so the Form override already returns
        // the designer's container rather than null.
        this.container = container;
        this.componentName = componentName;
        InitDataAdapter(); 
      }

      protected override IContainer Form
      {
        get
        {
          return container;
        }
      }

      protected override void Init()
      {
        base.Init();
        // For a component named "src1", the title becomes "DB2DataSource Editor: src1".
        Text = "DB2DataSource Editor: " + componentName;
      }
    }


    internal override DbCommand GetCommand()
    {
      return new DB2Command();
    }

    internal override DbParameter GetParameter()
    {
      return new DB2Parameter();
    }

    internal override DbConnection GetConnection()
    {
      return new DB2Connection();
    }

    internal override global::Devart.Common.DbDataAdapter GetDataAdapter()
    {
      return new DB2DataAdapter();
    }

    internal override CommandEditorForm GetCommandEditorForm()
    {
      return new DB2CommandEditorForm();
    }

    internal override DataAdapterEditorForm GetDataAdapterEditorForm(IContainer container, string componentName)
    {
      return new DB2DataSourceEditorForm(container, componentName);
    }

    protected override void DeriveParameters(string providerName, DbCommand command)
    {
      // Only this exact provider name uses DB2CommandBuilder, and the cast then requires a
      // DB2Command; any other provider goes to the base.
      if (providerName == "Devart.Data.DB2")
        DB2CommandBuilder.DeriveParameters((DB2Command)command);
      else
        base.DeriveParameters(providerName, command);
    }

    public override ConnectionHelperService ConnectionHelperService
    {
      // Each read builds a new helper from the component's site, with no IDE project.
      get { return new DB2ConnectionHelperService(Component.Site, (IIdeProject)null); }
    }
  }
}
