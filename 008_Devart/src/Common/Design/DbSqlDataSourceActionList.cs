/*
 * Provides smart-tag actions for an ASP.NET SqlDataSource edited through a
 * DbSqlDataSourceDesignerBase designer. Configure Data Source turns the data source's commands
 * into a provider data adapter and lets the user edit it in a modal adapter editor. On OK it
 * writes the command text, type, parameters and connection string back, then notifies change
 * listeners and refreshes the schema. Preview Data builds an adapter from the select command alone
 * and shows its results. The Connection property reads and writes the designer's shared design
 * connection and keeps the data source's connection string in step.
 */
#region Using Directives

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;
using System.Web.UI.WebControls;

#endregion

namespace Devart.Common.Design
{
  internal sealed class DbSqlDataSourceActionList : DesignerActionList
  {
    public DbSqlDataSourceActionList(IComponent component)
      : base(component)
    {
    }

    public void OnConfigureDataSource()
    {
      SqlDataSource sds = (SqlDataSource)Component;
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(sds);

      // All four commands share this one connection, whose string comes from the data source.
      System.Data.Common.DbDataAdapter adapter = designer.CreateDataAdapter();
      DbConnection connection = designer.CreateConnection();
      connection.ConnectionString = sds.ConnectionString;

      // A select command is always built, even from empty text; the other three are built only
      // when their text is non-empty, so otherwise the editor shows them as absent.
      adapter.SelectCommand = CreateCommand(connection, sds.SelectCommand, sds.SelectCommandType, sds.SelectParameters, designer);
      if (!string.IsNullOrEmpty(sds.DeleteCommand))
        adapter.DeleteCommand = CreateCommand(connection, sds.DeleteCommand, sds.DeleteCommandType, sds.DeleteParameters, designer);
      if (!string.IsNullOrEmpty(sds.UpdateCommand))
        adapter.UpdateCommand = CreateCommand(connection, sds.UpdateCommand, sds.UpdateCommandType, sds.UpdateParameters, designer);
      if (!string.IsNullOrEmpty(sds.InsertCommand))
        adapter.InsertCommand = CreateCommand(connection, sds.InsertCommand, sds.InsertCommandType, sds.InsertParameters, designer);

      // The container owns the adapter, so disposing it in the outer finally releases the adapter;
      // the inner finally disposes the dialog even if ShowDialog throws.
      IContainer container = new Container();
      try
      {
      container.Add(adapter);

      DataAdapterEditorForm dialog = designer.CreateDataAdapterEditorForm(container, sds.Site.Name);
      try
      {
      dialog.DesignerHost = (IDesignerHost)designer.Component.Site.GetService(typeof(IDesignerHost));

      dialog.InitializeForWebEnvironment();
      dialog.Component = adapter;
      // Nothing is written back unless the dialog returns OK.
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        // The connection string is read back only from the select command's connection.
        if (adapter.SelectCommand != null)
        {
          if (adapter.SelectCommand.Connection != null)
            sds.ConnectionString = adapter.SelectCommand.Connection.ConnectionString;
          sds.SelectCommand = adapter.SelectCommand.CommandText;
          sds.SelectCommandType = DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(adapter.SelectCommand.CommandType);
          // Select parameters are copied back only when the dialog reports that they were
          // refreshed, whereas insert, update and delete parameters are copied whenever their
          // command exists.
          if (dialog.SelectParametersWereResfreshed)
            designer.CopyFromDbParameters(adapter.SelectCommand.Parameters, sds.SelectParameters);
        }
        else
        {
          // A select command removed in the editor clears both its text and its parameters; the
          // same holds for the other three commands below.
          sds.SelectCommand = string.Empty;
          sds.SelectParameters.Clear();
        }

        if (adapter.InsertCommand != null)
        {
          sds.InsertCommand = adapter.InsertCommand.CommandText;
          sds.InsertCommandType = DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(adapter.InsertCommand.CommandType);
          designer.CopyFromDbParameters(adapter.InsertCommand.Parameters, sds.InsertParameters);
        }
        else
        {
          sds.InsertCommand = string.Empty;
          sds.InsertParameters.Clear();
        }

        if (adapter.UpdateCommand != null)
        {
          sds.UpdateCommand = adapter.UpdateCommand.CommandText;
          sds.UpdateCommandType = DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(adapter.UpdateCommand.CommandType);
          designer.CopyFromDbParameters(adapter.UpdateCommand.Parameters, sds.UpdateParameters);
        }
        else
        {
          sds.UpdateCommand = string.Empty;
          sds.UpdateParameters.Clear();
        }

        if (adapter.DeleteCommand != null)
        {
          sds.DeleteCommand = adapter.DeleteCommand.CommandText;
          sds.DeleteCommandType = DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(adapter.DeleteCommand.CommandType);
          designer.CopyFromDbParameters(adapter.DeleteCommand.Parameters, sds.DeleteParameters);
        }
        else
        {
          sds.DeleteCommand = string.Empty;
          sds.DeleteParameters.Clear();
        }

        // After all values are written, three steps follow in order: a connection change notice, a
        // whole-component change event (null member and values), then a schema refresh.
        DbSqlDataSourceDesignerBase.NotifyConnectionStringChanged((SqlDataSource)designer.Component);
        IComponentChangeService changeService = (IComponentChangeService)designer.Component.Site.GetService(typeof(IComponentChangeService));
        if (changeService != null)
          changeService.OnComponentChanged(designer.Component, null, null, null);
        designer.RefreshSchema(true);
      }
      }
      finally
      {
        dialog.Dispose();
      }
      }
      finally
      {
        container.Dispose();
      }
    }

    public override DesignerActionItemCollection GetSortedActionItems()
    {
      // Items appear in this order. The method items name OnConfigureDataSource and OnPreviewData
      // by string, and the property item names Connection, so renaming those members breaks the
      // smart tag.
      DesignerActionItemCollection actions = new DesignerActionItemCollection();

      actions.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the command"));
      actions.Add(new DesignerActionMethodItem(this, "OnConfigureDataSource", "Configure Data Source"));
      actions.Add(new DesignerActionMethodItem(this, "OnPreviewData", "Preview Data"));
      return actions;
    }

    public void OnPreviewData()
    {
      SqlDataSource sds = (SqlDataSource)Component;
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(sds);

      IDbDataAdapter adapter = designer.CreateDataAdapter();
      // Unlike OnConfigureDataSource, the command here comes from the designer and gets its own
      // connection; only the select command and its parameters are used.
      adapter.SelectCommand = designer.CreateCommand();
      adapter.SelectCommand.Connection = designer.CreateConnection();
      adapter.SelectCommand.Connection.ConnectionString = sds.ConnectionString;
      adapter.SelectCommand.CommandText = sds.SelectCommand;
      adapter.SelectCommand.CommandType = DbSqlDataSourceDesignerBase.ToCommandType(sds.SelectCommandType);
      designer.CopyToDbParameters(sds.SelectParameters, adapter.SelectCommand.Parameters);
      ResultPreviewForm form = new ResultPreviewForm(adapter, "DataSource", this, true);
      form.ShowPreview();
    }

    private static DbCommand CreateCommand(DbConnection connection, string commandText, SqlDataSourceCommandType commandType, ParameterCollection parameters, DbSqlDataSourceDesignerBase designer)
    {
      // Creates the command from the given connection, then assigns its text, the mapped command
      // type, and the parameters converted by the designer.
      DbCommand result = connection.CreateCommand();
      result.CommandText = commandText;
      result.CommandType = DbSqlDataSourceDesignerBase.ToCommandType(commandType);
      result.Connection = connection;
      designer.CopyToDbParameters(parameters, result.Parameters);
      return result;
    }

    #region Property Connection

    /// <summary>
    /// The editor is named by a type string in the Devart.Data.Design assembly, so that name must
    /// match DbSqlDataSourceConnectionActionListEditor.
    /// </summary>
    [Editor("Devart.Common.Design.DbSqlDataSourceConnectionActionListEditor, Devart.Data.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public DbConnection Connection
    {
      get
      {
        DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.Component);
        // Returns the connection component held by the designer's design connection, not a new
        // connection.
        return designer.GetDesignConnection().ConnectionComponent;
      }
      set
      {
        // Null is ignored, so this setter cannot clear the connection.
        if (value == null)
          return;

        DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.Component);
        // Ensures the design connection has a component before its string is overwritten; only the
        // connection string is taken from value, then the caption is updated and the same string
        // goes to the data source.
        designer.EnsureConnectionComponent();
        designer.GetDesignConnection().ConnectionString = value.ConnectionString;

        DbSqlDataSourceDesignerBase.SetConnectionCaption(designer.GetDesignConnection());
        ((SqlDataSource)designer.Component).ConnectionString = value.ConnectionString;
      }
    }
    #endregion
  }
}
