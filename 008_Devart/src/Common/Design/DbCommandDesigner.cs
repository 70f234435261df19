/*
 * Design-time support for a DbCommand component. It adds CommandText, Parameters and Execute verbs
 * and smart-tag items only while the command's DesignTimeVisible is true. Both editor verbs open
 * the same command editor form on different tabs, and Execute runs the command against its
 * connection to preview results. Subclasses supply the editor form, the data adapter and the
 * parameter prefix characters. OnComponentChanged watches edits to CommandType and CommandText
 * and, after the user answers Yes to a prompt, rebuilds the Parameters collection. The nested
 * action list calls back into the same designer methods, so verbs and smart tags share one path.
 */
namespace Devart.Common.Design
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Data;
  using System.Drawing.Design;
  using System.Windows.Forms;
  using System.Data.Common;
  using System.Collections.Generic;
  using Devart.Data;  

  internal abstract class DbCommandDesigner : CRComponentDesigner
  {
    #region Static members

    protected const string CommandTextVerbName = "CommandText...";
    protected const string ParametersVerbName = "Parameters...";
    protected const string ExecuteVerbName = "Execute";
    /// <summary>
    /// Public so ResultPreviewForm can show the same text when a query yields nothing to preview.
    /// </summary>
    public const string CommandCompleteMessage = "Command execution complete.";
    #endregion	

    #region Constructors

    protected DbCommandDesigner()
    {
    }
    #endregion Constructors
        
    #region Methods

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
    }
    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      // The cast requires the component to be a DbCommand; a command hidden at design time gets no
      // verbs at all.
      if (((DbCommand) base.Component).DesignTimeVisible)
      {
        verbs.Add(new DesignerVerb("CommandText...", new EventHandler(this.ShowCommandTextEditor)));
        verbs.Add(new DesignerVerb("Parameters...", new EventHandler(this.ShowParametersEditor)));
        verbs.Add(new DesignerVerb("Execute", new EventHandler(this.ExecuteCommand)));
      }
    }
    protected override void PreFilterAttributes(IDictionary attributes)
    {
      base.PreFilterAttributes(attributes);

      PropertyDescriptor visibleProp = TypeDescriptor.GetProperties(base.Component.GetType()).Find("DesignTimeVisible", false);
      if (visibleProp != null)
      {
        // Rebuilds the DesignTimeVisible attribute from the instance's current property value;
        // storing it under its TypeId replaces any class-level attribute of the same type instead
        // of adding a second one.
        DesignTimeVisibleAttribute visibleAttr = new DesignTimeVisibleAttribute((bool)visibleProp.GetValue(base.Component));
        attributes[visibleAttr.TypeId] = visibleAttr;
      }
    }
    /// <summary>
    /// Must return a CommandEditorForm, since both editor methods cast the result to that type.
    /// </summary>
    protected abstract Form CreateCommandEditorForm();
    /// <summary>
    /// A null adapter makes ExecuteCommand run the command with ExecuteNonQuery instead of
    /// previewing results.
    /// </summary>
    protected abstract IDbDataAdapter CreateAdapter();
    protected internal virtual void OnCommandTypeChanged(CommandType oldType, CommandType newType)
    {
    }
    /// <summary>
    /// Empty by default; called after a confirmed prompt when a stored procedure command gets a
    /// non-empty new name.
    /// </summary>
    public virtual void DescribeStoredProc(IDbCommand command)
    {
    }

    /// <summary>
    /// Characters whose presence in new command text counts as a sign of parameters and so triggers
    /// the regeneration prompt.
    /// </summary>
    protected abstract char[] ParameterPrefixes { get; }
    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
      // Only changes to this designer's own component that name a member are handled.
      if ((ce.Component == base.Component) && (ce.Member != null))
      {
        // The CommandText branch runs only when old and new text are not both null, the text
        // actually changed (old is null or not equal to new), and no ReferenceSerializer is
        // active.
        if (ce.Member.Name == "CommandType")
          this.OnCommandTypeChanged((CommandType) ce.OldValue, (CommandType) ce.NewValue);
        else if (((ce.Member.Name == "CommandText") && ((ce.NewValue != null) || (ce.OldValue != null))) && 
          ((ReferenceSerializer.ActiveSerializer == null) && ((ce.OldValue == null) || !ce.OldValue.Equals(ce.NewValue))))
        {
          IDbCommand command = (IDbCommand) ce.Component;
          PropertyDescriptor property = TypeDescriptor.GetProperties(ce.Component).Find("ParameterCheck", true);
          // The prompt appears only when ParameterCheck exists and is false, and the command is a
          // stored procedure, already has parameters, or the new text holds a prefix; e.g. if
          // ParameterPrefixes held ':', the text "where id = :id" gives IndexOfAny 11 and
          // qualifies.
          if (((property != null) && !((bool) property.GetValue(ce.Component))) &&
            (((command.CommandType == CommandType.StoredProcedure) || (command.Parameters.Count > 0)) || 
            ((ce.NewValue != null) && (((string) ce.NewValue).IndexOfAny(this.ParameterPrefixes) >= 0))) &&
            (MessageBox.Show(string.Format("Do you want to regenerate Parameters collection for {0}?",
              ((IComponent) ce.Component).Site.Name), "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
          {
            if (command.CommandType == CommandType.Text)
            {
              // Switching ParameterCheck on and straight back off lets its setter act on the new
              // text while leaving the value false, as the condition above found it.
              property.SetValue(ce.Component, true);
              property.SetValue(ce.Component, false);
            }
            else if (command.CommandType == CommandType.StoredProcedure)
              if (Utils.IsEmpty(command.CommandText))
                command.Parameters.Clear();
              else
                this.DescribeStoredProc((IDbCommand) ce.Component);
          }
        }
      }
    }

    internal void ShowCommandTextEditor(object sender, EventArgs e)
    {
      // The using block disposes the form once the modal dialog closes.
      using (CommandEditorForm dialog = (CommandEditorForm) this.CreateCommandEditorForm())
      {
        dialog.Component = (global::System.ComponentModel.Component)base.Component;
        dialog.SelectTextTab();

        if (dialog.ShowDialog() == DialogResult.OK)
        {
          // The change is reported only when the dialog is accepted with OK.
          this.ComponentChanged();
        }
      }
    }
    internal void ShowParametersEditor(object sender, EventArgs e)
    {
      using (CommandEditorForm dialog = (CommandEditorForm) this.CreateCommandEditorForm())
      {
        dialog.Component = (global::System.ComponentModel.Component)base.Component;
        dialog.SelectParametersTab();

        if (dialog.ShowDialog() == DialogResult.OK)
          this.ComponentChanged();
      }
    }
    internal void ExecuteCommand(object sender, EventArgs e)
    {
      // The wait cursor is reset in the finally block below, whether execution succeeds or throws.
      Cursor.Current = SqlCursors.WaitCursor;

      if (((IDbCommand) base.Component).Connection == null)
      {
        MessageBox.Show("Connection property has not been initialized", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      else
      {
        IDbConnection openedConnection = null;
        try
        {
          IDbCommand command = (IDbCommand) base.Component;
          // The connection is opened here only when it is closed, and a connection opened here is
          // closed again in the finally block.
          if ((command.Connection != null) && (command.Connection.State == ConnectionState.Closed))
          {
            openedConnection = command.Connection;
            openedConnection.Open();
          }
          IDbDataAdapter adapter = this.CreateAdapter();
          
          if (adapter != null)
          {
            // The adapter's select command is this very component, so the preview runs it with its
            // current text and parameters.
            adapter.SelectCommand = command;
            // The site name becomes the caption of any message the preview shows; the designer
            // itself is passed as the form's caller.
            ResultPreviewForm form = new ResultPreviewForm(adapter, base.Component.Site.Name, this);
            form.ShowPreview();
          }
          else
          {
            // With no adapter there are no results to show, so only a completion message follows.
            command.ExecuteNonQuery();
            MessageBox.Show(DbCommandDesigner.CommandCompleteMessage, base.Component.Site.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
        }
        finally
        {
          Cursor.Current = Cursors.Default;
          if (openedConnection != null)
            openedConnection.Close();
        }
      }
    }
    protected IDbCommand GetDbCommand()
    {
      return (IDbCommand) base.Component;
    }
    #endregion Methods	

    #region Properties

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        // Adding the list only when none is present keeps repeated reads of this property from
        // stacking duplicate lists.
        if (((DbCommand) base.Component).DesignTimeVisible)
          if (base.ActionLists.Count == 0)
            base.ActionLists.Add(new CommandActionList(this));

        return base.ActionLists;
      }
    }
    #endregion Properties

    /// <summary>
    /// Smart-tag panel for the command; its methods are invoked by name from the items built in
    /// GetSortedActionItems.
    /// </summary>
    private class CommandActionList : DbDesignerActionList
    {
      public CommandActionList(DbCommandDesigner designer)
        : base(designer)
      {
      }
      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection ret = new DesignerActionItemCollection();
        ret.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the command"));
        // These method names must match the public methods below, which the action service looks
        // up by name.
        ret.Add(new DesignerActionMethodItem(this, "OnCommandText", DbCommandDesigner.CommandTextVerbName, "Data", "Command text to execute", false));
        ret.Add(new DesignerActionMethodItem(this, "OnParameters", DbCommandDesigner.ParametersVerbName, "Data", "The parameters collection", false));
        ret.Add(new DesignerActionMethodItem(this, "OnExecute", DbCommandDesigner.ExecuteVerbName, "Data", "Execute command", false));
        return ret;
      }
      public void OnCommandText()
      {
        try
        {
          ((DbCommandDesigner)designer).ShowCommandTextEditor(this, EventArgs.Empty);
          // Refreshing the panel lets it show values the editor may have changed.
          DesignerActionUIService svc = (DesignerActionUIService)base.GetService(typeof(DesignerActionUIService));
          svc.Refresh(base.Component);
        }
        catch (Exception ex)
        {
          // Errors are shown rather than propagated, captioned with the component's type name, or
          // with an empty caption when no component is set.
          MessageBox.Show(ex.Message, base.Component == null ? string.Empty : base.Component.GetType().Name, 
            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
      public void OnParameters()
      {
        try
        {
          ((DbCommandDesigner)designer).ShowParametersEditor(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, base.Component == null ? string.Empty : base.Component.GetType().Name, 
            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
      public void OnExecute()
      {
        try
        {
          ((DbCommandDesigner)designer).ExecuteCommand(this, EventArgs.Empty);
          DesignerActionUIService svc = (DesignerActionUIService)base.GetService(typeof(DesignerActionUIService));
          svc.Refresh(base.Component);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, base.Component == null ? string.Empty : base.Component.GetType().Name,
            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
      [Editor("Devart.Common.Design.DbConnectionActionListEditor, Devart.Data.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
      public DbConnection Connection
      {
        get { return ((DbCommand) base.Component).Connection; }
        set
        {
          try
          {
            // Setting through the property descriptor instead of the property itself lets the
            // designer's change notifications and undo record the new connection; any failure is
            // only shown in a message box.
            TypeDescriptor.GetProperties(base.Component)["Connection"].SetValue(base.Component, value);
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message);
          }
        }
      }
    }
  }
}
