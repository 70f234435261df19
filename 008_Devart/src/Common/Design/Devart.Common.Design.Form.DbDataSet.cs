/*
 * Connects a data set component to a separately loaded editor package at design time, and supplies
 * the property-grid editor that opens it. On Initialize the designer puts the data set's tables
 * and their connections either into its nested container or onto the host's design surface, and it
 * keeps them in step with later table additions. Selection, host activation, component removal and
 * the Edit verb all lead to InitDesignerOnDataSet. That method attaches the shared editor to this
 * data set or detaches it, by calling InitializeEditor through reflection. FInCache records
 * whether this designer attached the editor, and selection changes clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms.Design;
using System.IO;
using Microsoft.Win32;

namespace Devart.Common.Design
{
  /// <summary>
  /// Property-grid editor that shows no dialog of its own and hands the edit over to the data set's
  /// designer.
  /// </summary>
  public class DbDataSetTablesEditor : UITypeEditor
  {
    public DbDataSetTablesEditor() : base()
    {
    }

    /// <summary>
    /// The ellipsis button appears only when an instance is being edited; otherwise the base style
    /// applies.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      else
        return base.GetEditStyle(context);
    }

    /// <summary>
    /// Finds the designer through the data set's site and host. If any link in that chain is null,
    /// or the designer is not a DbDataSetDesigner, nothing opens.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context != null && context.Instance != null && provider != null)
      {
        if (context.Instance is DbDataSet)
        {
          DbDataSet ds = (DbDataSet)context.Instance;
          IDesignerHost host = (ds.Site == null) ? null : (IDesignerHost)ds.Site.GetService(typeof(IDesignerHost));
          if (host != null)
          {
            DbDataSetDesigner designer = host.GetDesigner(ds) as DbDataSetDesigner;
            if (designer != null) designer.OnEditClick(this, null);
          }
        }
      }
      // The property value is returned unchanged, because the designer's editor does the editing.
      return value;
    }

    public override bool IsDropDownResizable
    {
      get
      {
        return true;
      }
    }
  }
  
  /// <summary>
  /// Base designer for provider data sets. Derived classes supply the concrete data set type and
  /// the table editor form.
  /// </summary>
  public abstract class DbDataSetDesigner : CRComponentDesigner
  {
    /// <summary>
    /// Set once this designer has attached the shared editor. Cleared at the start of every
    /// selection change, so the next SelectionChanged can attach it again.
    /// </summary>
    private bool FInCache = false;
    /// <summary>
    /// Editor icon, loaded once from the provider assembly's resources and then reused on every
    /// attach and detach.
    /// </summary>
    private Image FEditorImage = null;

    protected DbDataSetDesigner() : base()
    {
    }

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      // Switches the shared Utils.DesignMode flag on for all code that checks it once any data set
      // designer starts.
      Utils.DesignMode = true;

      ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
      if (ss != null)
      {        
        ss.SelectionChanged += new EventHandler(OnSelectionChanged);
        ss.SelectionChanging += new EventHandler(OnSelectionChanging);
      }
      
      IDesignerHost dh = (IDesignerHost)GetService(typeof(IDesignerHost));
      if (dh != null)
      {
        dh.Deactivated += new EventHandler(OnDeactivated);        
        dh.Activated += new EventHandler(OnActivated);
      }

      // A component whose type derives from DataSetType keeps its connection and tables in the
      // nested container, hidden from the design surface. A component of DataSetType itself gets
      // the other branch.
      if (Component.GetType().IsSubclassOf(DataSetType))
      {
        DbDataSet ds = (DbDataSet)Component;

        INestedContainer nc = GetService(typeof(INestedContainer)) as INestedContainer;
        if (ds.Connection != null)
        {
          // Hiding the connection through its DesignTimeVisible property keeps it off the
          // component tray.
          PropertyDescriptor pd = TypeDescriptor.GetProperties(ds.Connection)["DesignTimeVisible"];
          if (pd != null)
            pd.SetValue(ds.Connection, false);

          // The connection is added to the nested container when one is available.
          if (nc != null)
            nc.Add(ds.Connection, "Connection");
        }
        if (nc != null)
        {
          // Lower-cased names already given out, so nested names stay unique regardless of case.
          List<string> names = new List<string>();
          foreach (DbDataTable table in ds.Tables)
          {
            table.DesignTimeVisible = false;
            string baseName = table.Name;
            string resultName = baseName;
            int index2 = 0;
            // Adds a growing number until the lower-cased name is free. For example, tables Dept,
            // dept and Dept become Dept, dept1 and Dept2.
            while (names.Contains(resultName.ToLower()))
            {
              index2++;
              resultName = baseName + index2.ToString();
            }
            baseName = resultName;
            names.Add(baseName.ToLower());
            nc.Add(table, baseName);

            // A table with a connection of its own also gets that connection nested under the
            // table's name plus _Connection.
            if (ds.Connection != table.Connection)
            {
              PropertyDescriptor pd = TypeDescriptor.GetProperties(table.Connection)["DesignTimeVisible"];
              if (pd != null)
                pd.SetValue(table.Connection, false);

              nc.Add(table.Connection, baseName + "_Connection");
            }
          }

          // Later additions and removals are mirrored by OnDataSetTablesCollectionChanged.
          ds.Tables.CollectionChanged += new CollectionChangeEventHandler(OnDataSetTablesCollectionChanged);
        }
      }
      else
      {
        // The tables of the provider's own data set stand on the design surface, where
        // AssociatedComponents finds them and the form's code writes them.
        DbDataSet ds = (DbDataSet)Component;
        foreach (DbDataTable table in ds.Tables)
          DbDataTableDesigner.AddTableComponent(dh, table);
        ds.Tables.CollectionChanged += new CollectionChangeEventHandler(OnDataSetTablesCollectionChanged);
      }
    }

    /// <summary>
    /// Unsubscribes from the selection, host and table-collection events and detaches the shared
    /// IDE editor from this data set before disposing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
        if (ss != null)
        {
          ss.SelectionChanged -= new EventHandler(OnSelectionChanged);
          ss.SelectionChanging -= new EventHandler(OnSelectionChanging);
        }
        IDesignerHost dh = (IDesignerHost)GetService(typeof(IDesignerHost));
        if (dh != null)
        {
          dh.Deactivated -= new EventHandler(OnDeactivated);
          dh.Activated -= new EventHandler(OnActivated);
        }
        DbDataSet ds = Component as DbDataSet;
        if (ds != null)
          ds.Tables.CollectionChanged -= new CollectionChangeEventHandler(OnDataSetTablesCollectionChanged);
      }
      InitDesignerOnDataSet(false, false);
      base.Dispose(disposing);
    }

    /// <summary>
    /// The Edit verb is offered only when DesignUtils reports the Update design action. Preview is
    /// always offered.
    /// </summary>
    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      base.CreateVerbs(verbs);
      if (DesignUtils.GetDesignAction() == DesignAction.Update)
        verbs.Add(new DesignerVerb("Edit...", new EventHandler(this.OnEditClick)));
      verbs.Add(new DesignerVerb("Preview Data...", new EventHandler(this.OnPreviewDataClick)));
    }

    public void OnPreviewDataClick(object sender, EventArgs e)
    {
      try 
      {
        // The preview works on a clone, so anything it loads does not touch the component being
        // designed. Any failure is shown as a message box titled with the component's type name.
        using (DataPreviewForm form = new DataPreviewForm(((DbDataSet)Component).Clone()))
          form.ShowDialog();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
	  }

    /// <summary>
    /// Activates this component's document and selects the data set before attaching, so the editor
    /// opens for this set.
    /// </summary>
    public void OnEditClick(object sender, EventArgs e)
    {
      ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
      if (ss != null)
      {
        if (Component.Site != null)
          ((IDesignerHost)Component.Site.Container).Activate();
        ss.SetSelectedComponents(new object[] { Component });
      }
      
      try
      {
        // The second true tells the editor the request came from an explicit edit. A missing
        // editor file is ignored without a message.
        InitDesignerOnDataSet(true, true);
        FInCache = true;
      }
      catch (FileNotFoundException)
      {
        //ignore
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Designer", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
	  }
  	
    /// <summary>
    /// Returns the data set's tables that sit in the same container, together with their
    /// connections, so they are copied and deleted with it. If there are none, the base set is
    /// returned.
    /// </summary>
    public override System.Collections.ICollection AssociatedComponents
    {
      get
      {
        DbDataSet ds = Component as DbDataSet;

        if (ds != null)
        {
          ArrayList result = new ArrayList();

          IContainer cs = ds.Container;

          foreach (DataTable table in ds.Tables)
          {
            if (DesignUtils.ContainsComponent(cs.Components, table))
            {
              result.Add(table);
              DbDataTableDesigner.AddConnection(result, table);
            }
          }

          if (result.Count > 0)
            return result;
        }
        return base.AssociatedComponents;
      }
    }

    /// <summary>
    /// Opens the provider's table editor form on the table. Only on OK is the table reported as
    /// changed, so the designer persists it.
    /// </summary>
    protected void OnEditTableFromCreator(object parameter, EventArgs e)
    {
      using (Form mapping = CreateTableEditorForm((DbDataTable)parameter))
      {
        if (mapping.ShowDialog() == DialogResult.OK)
          ccs.OnComponentChanged(parameter, null, null, null);
      }
    }

    /// <summary>
    /// Edits a clone of the table, so cancelling leaves the original as it was. Only OK reports a
    /// change.
    /// </summary>
    protected void OnEditTableInDialog(object parameter, EventArgs e)
    {
      DbDataTable dt = (DbDataTable)parameter;
      DbDataTable dt2 = (DbDataTable)dt.Clone();
      // When the clone has no connection, either its own or through its select command, it borrows
      // the data set's connection so the dialog can reach the database.
      if (dt2.Connection == null && (dt2.SelectCommand == null || dt2.SelectCommand.Connection == null))
      {
        DbDataSet dataSet = dt.DataSet as DbDataSet;
        if (dataSet != null)
          dt2.Connection = dataSet.Connection;
      }
      using (DataTableEditorForm fDataTableEditor = new DataTableEditorForm(dt2, this))
      {
        if (fDataTableEditor.ShowDialog() == DialogResult.OK)
          ccs.OnComponentChanged(parameter, null, null, null);
      }
    }

    /// <summary>
    /// Callback given to the shared editor. It places a table created there onto the host's design
    /// surface; any other parameter type is ignored.
    /// </summary>
    protected void OnAddTableComponent(object parameter, EventArgs e)
    {
      DbDataTable table = parameter as DbDataTable;
      if (table != null)
        DbDataTableDesigner.AddTableComponent((IDesignerHost)GetService(typeof(IDesignerHost)), table);
    }
    
    /// <summary>
    /// Detaches the editor only when it was attached and the removed component is this data set.
    /// </summary>
    protected override void ComponentRemoved(object sender, ComponentEventArgs ce)
    {
      try
      {
        if (FInCache && ce.Component == Component)
          InitDesignerOnDataSet(false, false);
      }
      catch (FileNotFoundException)
      {
        // ignore
      }
      base.ComponentRemoved(sender, ce);
    }

    /// <summary>
    /// OnSelectionChanging runs first and clears FInCache. So when the selection lands on this data
    /// set, the editor is attached once, without the double-click flag.
    /// </summary>
    private void OnSelectionChanged(Object sender, EventArgs e)
    {
      ISelectionService ss = GetService(typeof(ISelectionService)) as ISelectionService;
      object component = (ss != null) ? ss.PrimarySelection : null;
      bool needDataTable = (component is DataTable) && (((DataTable)component).DataSet == Component);
      needDataTable &= FInCache;

      if (ss != null)
      {
        try
        {
          if (needDataTable || (component == Component))
          {
            if (!FInCache)
            {
              FInCache = true;
              InitDesignerOnDataSet(true, false);
            }
          }
        }
        catch (FileNotFoundException)
        {
          //ignore
        }
      }
    }

    /// <summary>
    /// Marks the editor as no longer attached, so the next matching SelectionChanged attaches it
    /// again.
    /// </summary>
    private void OnSelectionChanging(Object sender, EventArgs e)
    {
      FInCache = false;
    }

    /// <summary>
    /// When the host window regains focus, the editor is attached again if this data set is still
    /// selected.
    /// </summary>
    private void OnActivated(Object sender, EventArgs e)
    {
      ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
      if (ss != null && (ss.GetComponentSelected(Component) == true))
        InitDesignerOnDataSet(true, false);
    }

    /// <summary>
    /// Any host deactivation detaches the shared editor.
    /// </summary>
    private void OnDeactivated(Object sender, EventArgs e)
    {
      InitDesignerOnDataSet(false, false);
    }

    /// <summary>
    /// Attaches the shared editor when active is true, or detaches it when it is false, through the
    /// static InitializeEditor method. A TypeLoadException, which stands for an unsupported or
    /// missing editor package, is ignored silently; any other error is shown.
    /// </summary>
    private void InitDesignerOnDataSet(bool active, bool doubleClick)
    {
      try
      {
        // Loads the icon by creating a temporary data set of DataSetType and asking it for a
        // table. The manifest resource read is the table type's full name plus ".bmp", for example
        // Ns.T.bmp for table type Ns.T.
        if (FEditorImage == null)
        {
          using (DbDataSet ds = (DbDataSet)Activator.CreateInstance(DataSetType))
          {
            Type t = ds.CreateDataTable().GetType();
            Assembly assembly = t.Assembly;
            FEditorImage = new Bitmap(assembly.GetManifestResourceStream(t + ".bmp"));
          }
        }
        Image image = FEditorImage;

        // Seven arguments: the data set, the icon, the UI service, three table callbacks and the
        // double-click flag. The detach call passes nulls and false, but still passes the icon.
        if (active)
          DataSetEditorInitMethod.Invoke(null, new object[] { (DbDataSet)Component, image, (IUIService)GetService(typeof(IUIService)), new EventHandler(this.OnEditTableFromCreator), new EventHandler(this.OnEditTableInDialog), new EventHandler(this.OnAddTableComponent), doubleClick });
        else
          DataSetEditorInitMethod.Invoke(null, new object[] { null, image, null, null, null, null, false });
      }
      catch (TypeLoadException)
      {
        // ignore
      }
      catch(Exception exc)
      {
        MessageBox.Show(exc.Message);
      }
    }

    /// <summary>
    /// Finds InitializeEditor anew on every access. Every failure along the way becomes a
    /// TypeLoadException, which InitDesignerOnDataSet ignores.
    /// </summary>
    protected MethodInfo DataSetEditorInitMethod
    {
      get
      {
        // Design options at or below Basic never load the editor package.
        if (DesignUtils.GetDesignOption() <= DesignOption.Basic)
          throw new TypeLoadException("IDE not supported.");
        string path = null;
        string vsVersion = "";
        switch (DesignUtils.GetDesignOption())
        {
          case DesignOption.Custom: vsVersion = "8.0"; break;
          case DesignOption.Compact: vsVersion = "9.0"; break;
          case DesignOption.Full: vsVersion = "10.0"; break;
          case DesignOption.Minimal: vsVersion = "11.0"; break;
          case DesignOption.Verbose: vsVersion = "12.0"; break;
          case DesignOption.Strict: vsVersion = "14.0"; break;
          // These three options load a fixed file under the common program files folder instead of
          // looking in the registry. A failure to build the path leaves path null.
          case DesignOption.Relaxed:
          case DesignOption.Secure:
            try
            {
              path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Devart\\dotConnect\\NET4\\Devart.Data.Vs.14.dll");
            }
            catch { }
            break;
          case DesignOption.Legacy:
            try
            {
              path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Devart\\dotConnect\\NET4\\Devart.Data.Vs.17.dll");
            }
            catch { }
            break;
        }
        // For the versioned options, reads the CodeBase value of a fixed package key under that
        // version's Packages key. Options with neither a version nor a file path fall through to
        // the exception below.
        if (path == null && !string.IsNullOrEmpty(vsVersion))
        {
          RegistryKey local_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(String.Format(@"SOFTWARE\Microsoft\VisualStudio\{0}\Packages", vsVersion) + @"\{074D6159-E0E8-46d6-8ACE-E7D3152BF733}");
          if (local_key != null) {
            path = (string)local_key.GetValue("CodeBase", null);
            local_key.Close();
          }
        }
        if (path == null)
          throw new TypeLoadException("Can't find assembly path in the registry.");

        Assembly openedAssembly;
        try
        {
          openedAssembly = Assembly.LoadFrom(path);
        }
        catch (FileNotFoundException)
        {
          throw new TypeLoadException("Can't load assembly.");
        }
        if (openedAssembly == null)
          throw new TypeLoadException("Can't load assembly.");

        // The type and method are looked up by name, and InitializeEditor is then invoked with a
        // null target, as a static method.
        Type editorType = openedAssembly.GetType("Devart.Common.Vs.DataSetEditorHandler");

        if (editorType == null)
          throw new TypeLoadException("Can't load type from assembly.");

        MethodInfo result = editorType.GetMethod("InitializeEditor");
        if (result == null)
          throw new TypeLoadException("Can't find method.");

        return result;
      }
    }

    /// <summary>
    /// For a derived data set, added tables are nested under their TableName and removed tables are
    /// taken out of the nested container. For a base data set, only added tables are handled, and
    /// they are placed on the design surface.
    /// </summary>
    private void OnDataSetTablesCollectionChanged(Object sender, CollectionChangeEventArgs e)
    {
      if (Component.GetType().IsSubclassOf(DataSetType))
      {
        INestedContainer nc = GetService(typeof(INestedContainer)) as INestedContainer;
        if (nc != null)
          if (e.Action == CollectionChangeAction.Add)
            nc.Add(e.Element as IComponent, ((DbDataTable)e.Element).TableName);
          else if (e.Action == CollectionChangeAction.Remove)
            nc.Remove(e.Element as IComponent);
      }
      else if (e.Action == CollectionChangeAction.Add)
        DbDataTableDesigner.AddTableComponent((IDesignerHost)GetService(typeof(IDesignerHost)), e.Element as DbDataTable);
    }

    /// <summary>
    /// Concrete data set type of the provider. It needs a parameterless constructor, because
    /// InitDesignerOnDataSet creates an instance of it.
    /// </summary>
    protected abstract System.Type DataSetType { get; }
    
    /// <summary>
    /// Builds the provider's table editor form used by OnEditTableFromCreator.
    /// </summary>
    protected abstract System.Windows.Forms.Form CreateTableEditorForm(global::Devart.Common.DbDataTable table);

    protected abstract string ProviderPrefix { get; }
  }
}
