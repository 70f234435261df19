/*
 * Provides property editors for a SqlDataSource's connection, both built around the designer's
 * shared design connection. The modal connection string editor lets the user edit that design
 * connection in a connection form. Afterwards it sets the caption, binds connection expressions to
 * the stored connection-string name, copies the string to the data source unless a property
 * reference is set, and announces the change. The dropdown editor behind the smart-tag Connection
 * item lists the current design connection beside the base entries. It applies "(none)", "New..."
 * or a chosen connection to both the design connection and the data source.
 */
#region Using Directives

using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using Microsoft.VisualStudio.Data;

using Devart.Common;
using Devart.Common.Design;
using System.CodeDom;

#endregion

namespace Devart.Common.Design
{
  internal class DbSqlDataSourceConnectionStringEditor : ModalEditor
  {
    #region Fields

    /// <summary>
    /// Set in CreateForm and read in GetValue.
    /// </summary>
    private SqlDataSource instance;

    #endregion


    protected override Form CreateForm(object instance)
    {
      this.instance = (SqlDataSource)instance;

      IDesignerHost host = (IDesignerHost)this.instance.Site.GetService(typeof(IDesignerHost));
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);

      ConnectionEditorForm result = designer.ConnectionHelperService.CreateConnectionEditorForm(host);

      // The form edits the designer's design connection object itself, so GetValue reads the
      // edited values from it rather than from the form.
      result.DesignConnection = designer.GetDesignConnection();

      return result;
    }

    protected override object GetValue()
    {
      ConnectionEditorForm connectionForm = (ConnectionEditorForm)form;
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);

      // Ensures the design connection has a connection component before its caption and bindings
      // are updated.
      designer.EnsureConnectionComponent();

      DbSqlDataSourceDesignerBase.SetConnectionCaption(designer.GetDesignConnection());
      DbSqlDataSourceDesignerBase.BindConnectionExpressions(this.instance, designer.GetDesignConnection().StoredConnectionStringName);
      // With a property reference set, the data source's connection string is left as it is, so
      // the returned value may be unchanged.
      if (designer.GetDesignConnection().PropertyReference == null)
        this.instance.ConnectionString = designer.GetDesignConnection().ConnectionString;

      DbSqlDataSourceDesignerBase.NotifyConnectionStringChanged(this.instance);

      return this.instance.ConnectionString;
    }
  }

  internal class DbSqlDataSourceConnectionActionListEditor : DbConnectionEditor
  {
    #region Fields	
    /// <summary>
    /// Set by GetValues and EditValue; SetValue, GetDisplayText and ConnectionHelperService all
    /// depend on it.
    /// </summary>
    SqlDataSource instance;
    #endregion

    protected override ArrayList GetValues(object instance)
    {
      this.instance = (SqlDataSource)instance;
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);

      ArrayList result = base.GetValues(instance);
      // The design connection is listed only when it has no property reference and a non-empty
      // string.
      if (designer.GetDesignConnection().PropertyReference == null && !string.IsNullOrEmpty(designer.GetDesignConnection().ConnectionString))
        result.Add(designer.GetDesignConnection());

      return result;
    }

    protected override void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
    {
      // SetValue uses SqlDataSource as the parent type, whereas EditValue sets the provider
      // connection's type.
      this.parentComponentType = typeof(SqlDataSource);
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);
      DesignConnection data = designer.GetDesignConnection();
      // "(none)" clears the data source string and the design connection's string, reference, name
      // and stored name, and a null name removes the expression binding; value is left as it was.
      if (listItem is string && (string)listItem == "(none)")
      {
        instance.ConnectionString = "";
        designer.EnsureConnectionComponent();
        data.ConnectionString = "";
        data.PropertyReference = null;
        data.Name = "";
        data.StoredConnectionStringName = null;
        DbSqlDataSourceDesignerBase.SetConnectionCaption(data);
        DbSqlDataSourceDesignerBase.BindConnectionExpressions((SqlDataSource)designer.Component, null);
        DbSqlDataSourceDesignerBase.NotifyConnectionStringChanged(this.instance);
      }
      else
        if (listItem is string && (string)listItem == "New...")
      {
        // The New branch edits the shared design connection in place; on cancel nothing is copied
        // to the data source.
        ConnectionEditorForm dlgConnection = ConnectionHelperService.CreateConnectionEditorForm(this.serviceProvider);
        dlgConnection.SetConnectionHelper(ConnectionHelperService);

        dlgConnection.DesignConnection = data;

        if (dlgConnection.ShowDialog() == DialogResult.OK)
        {
          if (data.PropertyReference == null)
            instance.ConnectionString = data.ConnectionString;
          DbSqlDataSourceDesignerBase.BindConnectionExpressions((SqlDataSource)designer.Component, data.StoredConnectionStringName);
          DbSqlDataSourceDesignerBase.SetConnectionCaption(data);
          DbSqlDataSourceDesignerBase.NotifyConnectionStringChanged(this.instance);
        }
      }

      else if (listItem is DesignConnection)
      {
        // The chosen connection's component is copied before EnsureConnectionComponent, then its
        // remaining fields; value becomes the DbConnection component, so the property receives a
        // connection instead of the wrapper.
        DesignConnection newData = listItem as DesignConnection;
        data.ConnectionComponent = newData.ConnectionComponent;

        designer.EnsureConnectionComponent();
        data.ConnectionString = newData.ConnectionString;
        data.PropertyReference = newData.PropertyReference;
        data.SourceType = newData.SourceType;
        data.Name = newData.Name;
        data.StoredConnectionStringName = newData.StoredConnectionStringName;

        DbSqlDataSourceDesignerBase.SetConnectionCaption(data);
        DbSqlDataSourceDesignerBase.BindConnectionExpressions((SqlDataSource)designer.Component, data.StoredConnectionStringName);
        if (data.PropertyReference == null)
          instance.ConnectionString = data.ConnectionString;

        DbSqlDataSourceDesignerBase.NotifyConnectionStringChanged(this.instance);

        value = data.ConnectionComponent;
      }
      else
        base.SetValue(context, listItem, ref value);
    }

    protected override string GetDisplayText(object value)
    {
      if (instance.Site != null)
      {
        DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);

        // The design connection is displayed through its own ToString; the designer is consulted
        // only when the data source is sited.
        if (value == designer.GetDesignConnection())
          return value.ToString();
      }
      return base.GetDisplayText(value);
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      try
      {
        if (context == null)
          throw new ArgumentNullException("context");

        // The instance comes from the action list in context.Instance, so this editor works only
        // on DbSqlDataSourceActionList's Connection property; it is set first because
        // ConnectionHelperService returns null without it.
        this.instance = (SqlDataSource)((DbSqlDataSourceActionList)context.Instance).Component;
        this.parentComponentType = this.ConnectionHelperService.CreateConnection().GetType();
        // The design connection is passed to the base in place of the incoming value.
        DesignConnection data = DbSqlDataSourceDesignerBase.GetDesigner(((DbSqlDataSourceActionList)context.Instance).Component).GetDesignConnection();
        try
        {
          value = base.EditValue(context, provider, data);
        }
        catch (System.Reflection.TargetInvocationException)
        {
          // With the Full design option, a TargetInvocationException is swallowed and the incoming
          // value passes through; otherwise it is rethrown to the outer handler.
          if (DesignUtils.GetDesignOption() != DesignOption.Full)
            throw;
        }
        if (value is DesignConnection)
          return ((DesignConnection)value).ConnectionComponent;
        else
          return value;
      }
      catch (Exception ex)
      {
        // Any failure is shown in full in an error box, and null is returned as the new value.
        MessageBox.Show(ex.ToString(), "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return null;
      }
    }

    public override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        // Null until GetValues or EditValue has stored the data source.
        if (this.instance == null)
          return null;
        else
        {
          DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.instance);
          return designer.ConnectionHelperService;
        }
      }
    }
  }

}
