/*
 * Adds two designer commands to a DbScript component: one opens an editor form for its script text
 * and one runs the script against its connection. The same two commands appear as verbs and as
 * smart-tag actions; the action methods wrap the verb handlers in a message box for errors. Each
 * command reports a component change so the designer records what was done.
 */
namespace Devart.Common.Design
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Windows.Forms;
  using global::Devart.Common;

  public abstract class DbScriptDesigner : CRComponentDesigner
  {
    private const string menuItemName = "ScriptText...";
    private const string execVerbName = "Execute";
    private const string continueMessage = "Script execution complete.";

    /// <summary>
    /// Must return a DbScriptEditorBase, or the cast in ScriptHandler throws.
    /// </summary>
    protected abstract Form CreateForm();

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      // The verbs call the handlers directly, so any exception they raise is not caught here.
      verbs.Add(new DesignerVerb(menuItemName, new EventHandler(ScriptHandler)));
      verbs.Add(new DesignerVerb(execVerbName, new EventHandler(Execute)));
    }

    private void ScriptHandler(object sender, EventArgs e)
    {
      using (DbScriptEditorBase editor = (DbScriptEditorBase)CreateForm())
      {
        editor.Component = (DbScript)base.Component;
        // The change is reported only when the editor closes with OK.
        if (editor.ShowDialog() == DialogResult.OK)          
          ComponentChanged();
      }
    }

    private void Execute(object sender, EventArgs e)
    {
      // The wait cursor is restored in the finally block even when opening the connection or
      // running the script throws.
      Cursor.Current = SqlCursors.WaitCursor;
      try
      {
        var script = (DbScript)Component;
        if (script.Connection == null)
        {
          MessageBox.Show("Connection property has not been initialized", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else
        {
          // A null or whitespace-only script is reported rather than run.
          if ((script.ScriptText != null) && (script.ScriptText.Trim() != string.Empty))
          {
            bool wasOpen = script.Connection.State == System.Data.ConnectionState.Open;
            if (!wasOpen)
              script.Connection.Open();
            try
            {
              script.Execute();
            }
            finally
            {
              if (!wasOpen)
                script.Connection.Close();
            }
            MessageBox.Show(continueMessage, Component.Site.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
          else
            MessageBox.Show("ScriptText property has not been initialized.", Component.Site.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      // Reached when no exception was thrown, including the cases where nothing ran.
      ComponentChanged();
	  }

    public override DesignerActionListCollection ActionLists 
    {
      get {
        // The action list is added on first access only, so repeated reads return the same single
        // list.
        if (base.ActionLists.Count == 0)
          base.ActionLists.Add(new ScriptActionList(this));
        return base.ActionLists;
      }
    }

    #region ScriptActionList
    private class ScriptActionList : DbDesignerActionList
    {
      public ScriptActionList(DbScriptDesigner designer)
        : base(designer)
      {}

      /// <summary>
      /// Adds the Connection property and two actions that call the designer's own handlers.
      /// </summary>
      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection items = new DesignerActionItemCollection();
        items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the script"));
        items.Add(new DesignerActionMethodItem(this, "OnScriptText", "ScriptText...", "Data", "Sequence of statements separated by semicolon", false));
        items.Add(new DesignerActionMethodItem(this, "OnExecute", execVerbName, "", "Execute script", false));

        return items;
      }

      public void OnScriptText()
      {
        try
        {
          ((DbScriptDesigner)this.designer).ScriptHandler(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
                
      public void OnExecute()
      {
        try
        {
          ((DbScriptDesigner)this.designer).Execute(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      
      [System.ComponentModel.Editor("Devart.Common.Design.DbConnectionActionListEditor, Devart.Data.Design", 
        "System.Drawing.Design.UITypeEditor, System.Drawing")]
      public System.Data.IDbConnection Connection
      {
        get
        {
          return ((DbScript)(base.Component)).Connection;
        }
        set
        {
          try
          {
            // Set through the property descriptor rather than assigned directly so the designer's
            // change notifications fire; errors are shown instead of thrown.
            TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value);
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
      }
    }
    #endregion
  }
}
