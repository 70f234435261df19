/*
 * Drop-down editor that fills a sorted list with DB2 schema names for a connection string's
 * current-schema property. GetValues builds a DB2Connection from the edited object, which may be a
 * DB2ConnectionStringBuilder, Visual Studio ADO.NET connection properties or data connection UI
 * properties. It then opens the connection and adds each name from DB2Utils.GetSchemaNames. If no
 * connection can be built, the database name is empty or the open fails, the list is left empty.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Devart.Common.Design;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.DB2.Design
{
  public class DB2ConnectionStringBuilderCurrentSchemaEditor : ListEditor
  {
    protected override bool SortedControl
    {
      get
      {
        return true;
      }
    }

    protected override void GetValues(object instance, IList values)
    {
      DynamicValueList = true;
      // The outer finally puts the default cursor back on every path, including the early returns.
      Cursor.Current = SqlCursors.WaitCursor;
      try {
        DB2Connection connection = null;
        if (instance is DB2ConnectionStringBuilder) {
          connection = new DB2Connection(((DB2ConnectionStringBuilder)instance).ConnectionString);
        } else {
          // A FileNotFoundException from one source is swallowed so that the next kind of
          // properties is tried.
          try {
            connection = CreateConnectionFromAdoDotNetProperties(instance);
          } catch (FileNotFoundException) {
          }
          if (connection == null) {
            try {
              connection = CreateConnectionFromDataConnectionProperties(instance);
            } catch (FileNotFoundException) {
            }
          }
        }
        if (connection == null)
          return;
        // Without a database name no schema query is made.
        if (connection.Database.Length == 0)
          return;
        try {
          // Any open failure is swallowed and the list stays empty.
          connection.Open();
        } catch {
          return;
        }
        // The connection is closed even if reading schema names throws.
        try {
          foreach (string schema in DB2Utils.GetSchemaNames(connection))
            values.Add(schema);
        } finally {
          connection.Close();
        }
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    private DB2Connection CreateConnectionFromAdoDotNetProperties(object instance)
    {
      if (instance is AdoDotNetConnectionProperties)
        return new DB2Connection(((AdoDotNetConnectionProperties)instance).ConnectionStringBuilder.ConnectionString);
      else
        return null;
    }

    private DB2Connection CreateConnectionFromDataConnectionProperties(object instance)
    {
      if (instance is IDataConnectionProperties)
        return new DB2Connection(((IDataConnectionProperties)instance).ToFullString());
      else
        return null;
    }
  }
}
