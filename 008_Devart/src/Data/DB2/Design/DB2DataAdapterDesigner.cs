/*
 * Visual Studio designer for DB2DataAdapter components. It supplies DB2 types to the shared data
 * adapter designer base: the editor form, the command builder, a blank DB2Command and the
 * assembly-qualified name of the helper service. On Initialize it registers a component event
 * monitor for the adapter's four command properties and switches on the process-wide design-mode
 * flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Reflection;
using Devart.Data.DB2;
using Devart.Data.DB2.Design;

namespace Devart.Data.DB2.Design
{
	public class DB2DataAdapterDesigner : global::Devart.Common.Design.DataAdapterDesignerBase
	{
    /// <summary>
    /// Keeps the monitor returned by RegisterEvent in Initialize.
    /// </summary>
    private global::Devart.Common.Design.ComponentEventMonitor eventMonitor = null;

		public DB2DataAdapterDesigner()
			: base()
		{
		}

		#region CreateEditorForm methods

		protected override System.Windows.Forms.Form CreateDataAdapterEditorForm()
		{
			return new DB2DataAdapterEditorForm();
		}

		protected override object CreateCommandBuilder(object dataAdapter)
		{
			// The cast throws InvalidCastException if the base passes an adapter that is not a
			// DB2DataAdapter.
			DB2CommandBuilder builder = new DB2CommandBuilder((DB2DataAdapter)dataAdapter);
			return builder;
		}

		protected override System.Data.IDbCommand CreateCommand()
		{
			return new DB2Command();
		}
		#endregion CreateEditorForm methods

		#region InitializeLifetimeService methods
		protected override string DswHelperServiceFullName
		{
			get
			{
				// Assembly-qualified type name built from this assembly's full name, so the
				// service type resolves from this assembly.
				return String.Concat(new string[] { "Devart.Data.DB2.Design.DB2DswHelperService", ", ", this.GetType().Assembly.FullName });
			}
		}
		#endregion

    #region Initialize methods

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

      // DeclaredOnly with Instance and Public finds only properties declared on DB2DataAdapter
      // itself. A command property that is inherited rather than declared there would appear as a
      // null entry in this array.
      eventMonitor = global::Devart.Common.Design.ComponentEventMonitor.RegisterEvent(ccs, typeof(DB2DataAdapter), false, new System.Reflection.PropertyInfo[] {
        typeof(DB2DataAdapter).GetProperty("SelectCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataAdapter).GetProperty("InsertCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataAdapter).GetProperty("UpdateCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        typeof(DB2DataAdapter).GetProperty("DeleteCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public),
        });

      // A static flag, so it stays set for every later caller in the process.
      global::Devart.Common.Utils.DesignMode = true;
		}
    #endregion Initialize methods

  }
}
