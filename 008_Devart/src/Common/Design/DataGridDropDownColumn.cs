/*
 * A DataGrid text column whose editing box completes from a list of names (the column mapping grid
 * offers the table's column names this way).
 */
using System.Collections;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  public class DataGridDropDownColumn : DataGridTextBoxColumn
  {
    private readonly AutoCompleteStringCollection items = new AutoCompleteStringCollection();

    public DataGridDropDownColumn()
    {
      TextBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      TextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
      TextBox.AutoCompleteCustomSource = items;
    }

    public void SetItems(ICollection names)
    {
      items.Clear();
      foreach (object name in names)
        items.Add(name == null ? string.Empty : name.ToString());
    }
  }
}
