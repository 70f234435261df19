/*
 * Multi-select drop-down that lists DB2 tables for a data source's SqlCacheDependency property.
 * The connection string and the current value are read by reflection from properties named
 * ConnectionString and SqlCacheDependency on the edited object. The current value is split on
 * double quotes into the checked items. Tables come from a connection opened for the call and
 * disposed by the using block.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using Devart.Common;
using Devart.Common.Design;
using System.Collections;
using System.Data;
using System.Drawing.Drawing2D;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design {
  #region DB2DataSourceSqlCacheDependencyEditor

  public class DB2DataSourceSqlCacheDependencyEditor : DropDownDatabaseObjectMultiselectEditor {
      protected override IList GetItems(bool allSchemas, object instance) {
        DynamicValueList = true;
        // If the object has no ConnectionString property, GetProperty returns null and the call
        // throws NullReferenceException.
        using (DB2Connection fConnection = new DB2Connection((string)instance.GetType().GetProperty("ConnectionString").GetValue(instance, null))) {
          return GetSyncTables(fConnection, allSchemas);
        }
      }

      protected override string[] GetCheckedItems(object instance) {
        return global::Devart.Common.Utils.SplitItems((string)instance.GetType().GetProperty("SqlCacheDependency").GetValue(instance, null), new char[] { '"' });
      }

      private static ArrayList GetSyncTables(DB2Connection connection, bool allSchemas) {
        ArrayList list = new ArrayList();
        if (connection != null) {
          // Open failures are not caught here, and the caller closes the connection.
          connection.Open();
          DB2Utils.FillTableNames(connection, list, allSchemas);
        }
        return list;
      }

      protected override string CheckText {
        get {
          return "All Schemas";
        }
      }
    }
  #endregion
}
