/*
 * Handlers of the data adapter's RowUpdating and RowUpdated events.
 */
namespace Devart.Data.DB2
{
  /// <summary>
  /// Handles the RowUpdating event of a DB2DataAdapter.
  /// </summary>
  public delegate void DB2RowUpdatingEventHandler(object sender, DB2RowUpdatingArgs e);

  /// <summary>
  /// Handles the RowUpdated event of a DB2DataAdapter.
  /// </summary>
  public delegate void DB2RowUpdatedEventHandler(object sender, DB2RowUpdatedArgs e);
}
