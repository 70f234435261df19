/*
 * The parts of the table designer that the serializers and the DataSet designer call: whether an
 * activation error is shown (exception mode and error tags, so one table reports once), the
 * connection that belongs to a table, and adding a DataSet's table to the design surface.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Design
{
  internal abstract partial class DbDataTableDesigner
  {
    private readonly Hashtable exceptionModes = new Hashtable();
    private readonly Hashtable errorTags = new Hashtable();

    public ExceptionMode GetExceptionMode(DbDataTable table)
    {
      object mode = exceptionModes[table];
      return mode == null ? ExceptionMode.Show : (ExceptionMode)mode;
    }

    /// <summary>
    /// After an error was shown (or not), further errors of this table are not shown.
    /// </summary>
    public void ResetExceptionMode(DbDataTable table)
    {
      exceptionModes[table] = ExceptionMode.NoShow;
    }

    /// <summary>
    /// Counts the errors of the table and returns the count before this one: zero means an
    /// error of this table is already being reported.
    /// </summary>
    public int AddErrorTag(DbDataTable table)
    {
      object count = errorTags[table];
      int previous = count == null ? 1 : 0;
      errorTags[table] = count == null ? 1 : (int)count + 1;
      return previous;
    }

    public void RemoveErrorTag(DbDataTable table)
    {
      errorTags.Remove(table);
    }

    /// <summary>
    /// Destroys a command the table created for itself (one not shown on the design surface)
    /// once the table lets go of it.
    /// </summary>
    private void DestroyInvisibleComponent(System.ComponentModel.Component child)
    {
      if (child == null || child.Site == null)
        return;
      PropertyDescriptor visible = TypeDescriptor.GetProperties(child)["DesignTimeVisible"];
      if (visible != null && (bool)visible.GetValue(child))
        return;
      IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
      if (host != null)
        host.DestroyComponent(child);
    }

    /// <summary>
    /// Adds the table's own connection when it is on the design surface.
    /// </summary>
    public static void AddConnection(ArrayList list, DataTable table)
    {
      DbDataTable dbTable = table as DbDataTable;
      if (dbTable == null || dbTable.Connection == null || table.Container == null)
        return;
      if (DesignUtils.ContainsComponent(table.Container.Components, dbTable.Connection) && !list.Contains(dbTable.Connection))
        list.Add(dbTable.Connection);
    }

    /// <summary>
    /// Puts a table of a DataSet on the design surface under a free name, with its columns and,
    /// hidden, the commands it holds, so the form's code creates them all.
    /// </summary>
    public static void AddTableComponent(IDesignerHost host, DbDataTable table)
    {
      if (host == null || table == null || table.Site != null)
        return;
      host.Container.Add(table, DesignUtils.GetUniqueSiteName(host, DesignUtils.SanitizeSiteName(table.TableName), true));
      foreach (string name in new string[] { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" }) {
        DbCommand command = (DbCommand)TypeDescriptor.GetProperties(table)[name].GetValue(table);
        if (command != null && command.Site == null) {
          command.DesignTimeVisible = false;
          host.Container.Add(command, DesignUtils.GetUniqueSiteName(host, table.Site.Name + name, true));
        }
      }
      DbDataTableDesigner designer = host.GetDesigner(table) as DbDataTableDesigner;
      if (designer != null)
        designer.CreateColumnsInDesignTime();
    }
  }
}
