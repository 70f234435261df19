/*
 * Designer and table-name editor for DB2Loader. OnCreateColumns builds the loader's columns from
 * its connection. GetCachedTables is shared by the designer and DB2LoaderTableNameEditor; each
 * caller keeps its own cached connection options, table list and schema flag, passed by ref. The
 * table list is fetched again only when the connection string options or the all-schemas flag
 * change.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
  public class DB2LoaderDesigner : global::Devart.Common.Design.DbLoaderDesigner
  {
    /// <summary>
    /// Opens the loader connection when it is closed and asks for confirmation before replacing
    /// existing columns. Errors are shown in a message box.
    /// </summary>
    protected override void OnCreateColumns(object sender, EventArgs e)
    {
      try {
        DB2Loader component = (DB2Loader)Component;
        if (component.Connection != null) {
          if (component.Connection.State != ConnectionState.Open)
            component.Connection.Open();
          // An empty column collection short-circuits the check, so no prompt is shown.
          if (component.Columns.Count == 0 ||
            MessageBox.Show(String.Format("There are already defined columns in {0}.\nContinue with columns creation?", component.Site.Name), "Confirmation",
              MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
            component.CreateColumns();
            // Reports the change to the designer after the columns are rebuilt.
            ComponentChanged();
          }
        }
        else
          throw new Exception("Connection property has not been initialized.");
      } catch (Exception e2) {
        // With no Connection set, the box shows "Connection property has not been initialized.".
        MessageBox.Show(e2.Message, "dotConnect for DB2", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Cache state for GetTables; GetCachedTables reads and replaces these fields through ref.
    /// </summary>
    private DB2ConnectionOptions connBuilder = new DB2ConnectionOptions(string.Empty);
    private ArrayList tables = null;
    private bool allSchemas = false;

    public override System.Collections.ArrayList GetTables(bool allSchemas)
    {
      DB2Loader component = (DB2Loader)(Component);
      return GetCachedTables(component.Connection, ref connBuilder, ref tables, allSchemas, ref this.allSchemas);
    }

    protected override object GetService(Type serviceType)
    {
      if (serviceType == typeof(ConnectionHelperService)) {
        return new DB2ConnectionHelper((IServiceProvider)this);
      } else {
        return base.GetService(serviceType);
      }
    }

    internal static ArrayList GetCachedTables(DB2Connection connection, ref DB2ConnectionOptions oldConnectionOptions, ref ArrayList oldTables, bool allSchemas, ref bool oldAllSchemas)
    {
      ArrayList list = new ArrayList();
      bool isOpenedForMe = false;
      try {
        if (connection != null) {
          DB2ConnectionOptions newConnectionOptions = new DB2ConnectionOptions(connection.ConnectionString);
          // Example: the same connection string with the flag changed from false to true is a miss
          // and the list is refetched; the same string and the same flag return the cached list
          // without touching the connection.
          if (allSchemas != oldAllSchemas || !oldConnectionOptions.Equals(newConnectionOptions)) {
            oldAllSchemas = allSchemas;
            oldConnectionOptions = newConnectionOptions;
            // The cache points at the new list before it is filled. If filling throws, the stored
            // options already match, so later calls return this list as it stood at the failure.
            oldTables = list;

            // Records whether the open happens here, so that only a connection opened here is
            // closed on failure.
            isOpenedForMe = connection.State != ConnectionState.Open;
            if (isOpenedForMe)
              connection.Open();
            DB2Utils.FillTableNames(connection, list, allSchemas);
          } else {
            return oldTables;
          }
        }
      } catch {
        // The connection is closed only on the failure path; after a successful fill it stays
        // open.
        if (isOpenedForMe) // close only if we open
          connection.Close();
      }

      return list;
    }
  }
  internal class DB2LoaderTableNameEditor : DropDownDatadaseObjectEditor
  {
    DB2ConnectionOptions oldConnectionOptions = new DB2ConnectionOptions(String.Empty);
    ArrayList oldTables = null;
    bool oldAllSchemas = false;

    public DB2LoaderTableNameEditor()
      : base()
    {
      DynamicValueList = true;
    }

    protected override System.Collections.IList GetItems(bool allSchemas, object instance)
    {
      // This editor keeps a cache separate from the designer's, so each refetches on its own.
      return DB2LoaderDesigner.GetCachedTables(((DB2Loader)instance).Connection, ref oldConnectionOptions, ref oldTables, allSchemas, ref oldAllSchemas);
    }
  }
}
