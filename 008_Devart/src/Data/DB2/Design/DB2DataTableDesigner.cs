/*
 * Designer for DB2DataTable components. It opens a DB2DataTableEditorForm bound to the designer
 * host and supplies blank DB2 commands to the shared table designer. On Initialize it registers a
 * change monitor for the table's four commands and its Connection, then switches on the shared
 * design-mode flag. Requests for ConnectionHelperService get a new DB2ConnectionHelper over this
 * designer; every other service request goes to the base.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Devart.Data.DB2;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
  class DB2DataTableDesigner : DbDataTableDesigner
  {

    protected override Form CreateDbDataTableEditorForm(DbDataTable dbDataTable, IDesignerHost designerHost)
    {
      DB2DataTableEditorForm form = new DB2DataTableEditorForm((DB2DataTable)dbDataTable);
      form.DesignerHost = designerHost;
      return form;
    }

    #region CreateEditorForm methods

    protected override IDbCommand CreateCommand()
    {
      return new DB2Command();
    }
    #endregion CreateEditorForm methods

    #region Initialize methods

    /// <summary>
    /// Keeps the monitor returned by RegisterEvent in Initialize.
    /// </summary>
    private global::Devart.Common.Design.ComponentEventMonitor eventMonitor = null;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      // Each property is looked up only among those declared on DB2DataTable itself; one that is
      // not declared there becomes a null entry.
      eventMonitor = global::Devart.Common.Design.ComponentEventMonitor.RegisterEvent(ccs, typeof(DB2DataTable), true, new System.Reflection.PropertyInfo[] {
        typeof(DB2DataTable).GetProperty("SelectCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataTable).GetProperty("UpdateCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataTable).GetProperty("InsertCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataTable).GetProperty("DeleteCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataTable).GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        });
      global::Devart.Common.Utils.DesignMode = true;
    }
    #endregion Initialize methods

    protected override object GetService(Type serviceType)
    {
      if (serviceType == typeof(ConnectionHelperService)) {
        // A new helper is created for every request; none is cached.
        return new DB2ConnectionHelper((IServiceProvider)this);
      } else {
        return base.GetService(serviceType);
      }
    }
  }
}
