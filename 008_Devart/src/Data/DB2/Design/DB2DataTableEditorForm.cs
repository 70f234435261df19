/*
 * Editor form for DB2DataTable that turns read-only when the table's immediate base type is
 * DB2DataTable. A plain DB2DataTable, or a class two levels below it, stays editable.
 */
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Common; 


namespace Devart.Data.DB2.Design
{
  public class DB2DataTableEditorForm : DB2DataAdapterEditorForm
  {
    public DB2DataTableEditorForm(DB2DataTable table) : base(table)
    {
      Text = "DB2DataTable Editor";
      if (table != null && table.GetType().BaseType == typeof(DB2DataTable)) {
        base.ReadOnly = true;
      }
    }
  }
}
