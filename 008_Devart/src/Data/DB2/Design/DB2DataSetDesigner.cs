/*
 * Designer for DB2DataSet components. On Initialize it registers a change monitor for the
 * dataset's Connection property and switches on the shared design-mode flag. It gives the shared
 * dataset designer the DB2 dataset type and the "DB2" provider prefix. Table editing opens a
 * DB2DataTableEditorForm wired to the host's IDesignerHost.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.DB2;
using Devart.Data.DB2.Design;

namespace Devart.Data.DB2.Design
{
  public class DB2DataSetDesigner : global::Devart.Common.Design.DbDataSetDesigner
  {
    private global::Devart.Common.Design.ComponentEventMonitor eventMonitor = null;

  	#region Initialize methods
    public override void Initialize(IComponent component)
		{
      base.Initialize(component);

      // DeclaredOnly limits the lookup to a Connection property declared on DB2DataSet itself.
      eventMonitor = global::Devart.Common.Design.ComponentEventMonitor.RegisterEvent(ccs, typeof(DB2DataSet), true, new System.Reflection.PropertyInfo[] {
        typeof(DB2DataSet).GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        });
      global::Devart.Common.Utils.DesignMode = true;

			DataSet ds = (DataSet)component;
		}
    #endregion Initialize methods

    #region new methods

    protected override Type DataSetType 
    {
      get
      {
        return typeof(DB2DataSet);
      }
    }
    protected override string ProviderPrefix
    {
      get
      {
        return "DB2";
      }
    }
    protected override Form CreateTableEditorForm(DbDataTable table)
    {
      // The cast throws if the table passed in is not a DB2DataTable.
      DB2DataTableEditorForm form = new DB2DataTableEditorForm((DB2DataTable)table);
      form.DesignerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
      return form;
    }
    #endregion new methods
	}
}
