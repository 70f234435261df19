/*
 * Designer for the DB2 SQL data source control. It supplies DB2 commands, parameters, connections,
 * adapters and editor forms to the shared data source designer. Parameters are derived through
 * DB2CommandBuilder only for the Devart.Data.DB2 provider; other providers fall back to the base.
 * The nested editor form reuses the DB2 adapter editor in table-adapter mode, works inside the
 * caller's container and shows the component name in its caption.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Devart.Data.DB2.Design;
using Devart.Data.DB2;
using System.Windows.Forms;
using Devart.Common.Design;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2.Design {
  /// <summary>
  /// Callers without unmanaged-code permission fail the security demand before the designer can be
  /// used.
  /// </summary>
  [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
  class DB2DataSourceDesigner : global::Devart.Common.Design.DbSqlDataSourceDesignerBase {
    internal override DbCommand CreateCommand() {
      return new DB2Command();
    }

    internal override DbParameter CreateParameter() {
      return new DB2Parameter();
    }

    internal override DbConnection CreateConnection() {
      return new DB2Connection();
    }

    internal override System.Data.Common.DbDataAdapter CreateDataAdapter() {
      return new DB2DataAdapter();
    }


    internal override global::Devart.Common.Design.CommandEditorForm CreateCommandEditorForm() {
      return new DB2CommandEditorForm();
    }

    internal override DataAdapterEditorForm CreateDataAdapterEditorForm(IContainer container, string componentName) {
      return new DB2DataSourceEditorForm(container, componentName);
    }

    protected override void DeriveParameters(string providerName, DbCommand command) {
      // Exact, case-sensitive match; any other spelling of the provider name goes to the base.
      if (providerName == "Devart.Data.DB2")
        DB2CommandBuilder.DeriveParameters((DB2Command)command);
      else
        base.DeriveParameters(providerName, command);
    }

    public override ConnectionHelperService ConnectionHelperService {
      get {
        // The helper is built from the component's site, so Component must already be set.
        return new DB2ConnectionHelper((IServiceProvider)Component.Site, (IIdeProject)null);
      }
    }


    class DB2DataSourceEditorForm : DB2DataAdapterEditorForm {
      private IContainer container;
      private readonly string componentName;

      public DB2DataSourceEditorForm(IContainer container, string componentName)
        : base(true) {
        this.container = container;
        this.componentName = componentName;

        // Runs after container and componentName are stored.
        InitDataAdapter();
      }

      /// <summary>
      /// Returns the container given by the caller instead of one owned by the form.
      /// </summary>
      protected override IContainer Form {
        get {
          return container;
        }
      }

      protected override void Init() {
        base.Init();

        // Example: for a component named DB2DataSource1 the caption becomes "DB2DataSource Editor:
        // DB2DataSource1".
        Text = "DB2DataSource Editor: " + componentName;
      }
    }
  }
}
