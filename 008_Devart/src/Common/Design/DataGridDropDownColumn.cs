/*
 * A DataGrid text column whose editing box offers a list of names in its menu (the column mapping
 * grid offers the table's column names this way). The box does not complete as it is typed in:
 * Mono's text box completion stops the grid's window.
 */
using System.Collections;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  public class DataGridDropDownColumn : DataGridTextBoxColumn
  {
    public void SetItems(ICollection names)
    {
      ContextMenu menu = new ContextMenu();
      foreach (object name in names) {
        string text = name == null ? string.Empty : name.ToString();
        menu.MenuItems.Add(text, delegate { TextBox.Text = text; });
      }
      TextBox.ContextMenu = menu;
    }
  }
}
