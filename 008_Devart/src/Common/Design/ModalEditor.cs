/*
 * The property editors of the designers. ModalEditor opens a form and returns the value the form
 * leaves; ListEditor drops down a list of values; ParentTypeEditor lists the components of one type
 * on the design surface and ParentTypeConverter does the same for the property grid's own list;
 * DbConnectionEditor adds "New..." (a connection made through the connection editor form);
 * the checked-list editors let the user pick field names of a table or database objects.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
  public abstract class ModalEditor : UITypeEditor
  {
    protected IServiceProvider provider;
    protected Form form;

    protected abstract Form CreateForm(object instance);

    protected abstract object GetValue();

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Shows the form for the edited object; only an OK result changes the value.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      this.provider = provider;
      object instance = context != null ? context.Instance : null;
      form = CreateForm(instance);
      try {
        IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        DialogResult result = service != null ? service.ShowDialog(form) : form.ShowDialog();
        if (result == DialogResult.OK) {
          object newValue = GetValue();
          if (context != null)
            context.OnComponentChanged();
          return newValue;
        }
        return value;
      }
      finally {
        form.Dispose();
      }
    }
  }

  /// <summary>
  /// A drop-down list of values. With DynamicValueList the values are read again on every open.
  /// </summary>
  public abstract class ListEditor : UITypeEditor
  {
    private bool dynamicValueList;
    private ArrayList values;
    protected IWindowsFormsEditorService editorService;
    protected IServiceProvider serviceProvider;

    protected abstract void GetValues(object instance, IList values);

    protected bool DynamicValueList
    {
      get { return dynamicValueList; }
      set { dynamicValueList = value; }
    }

    protected virtual bool SortedControl
    {
      get { return false; }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    /// <summary>
    /// The values for the instance, read through GetValues.
    /// </summary>
    public IList GetList(object instance)
    {
      if (values == null || dynamicValueList) {
        values = new ArrayList();
        GetValues(instance, values);
        if (SortedControl)
          values.Sort(StringComparer.CurrentCultureIgnoreCase);
      }
      return values;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      serviceProvider = provider;
      editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (editorService == null)
        return value;
      ListBox list = new ListBox();
      list.BorderStyle = BorderStyle.None;
      list.Sorted = SortedControl;
      foreach (object item in GetList(context != null ? context.Instance : null))
        list.Items.Add(item);
      if (value != null)
        list.SelectedItem = value;
      list.Click += delegate { editorService.CloseDropDown(); };
      editorService.DropDownControl(list);
      if (list.SelectedItem != null)
        return list.SelectedItem;
      return value;
    }
  }

  /// <summary>
  /// Lists "(none)" and the components of parentComponentType in the designer's container.
  /// </summary>
  public class ParentTypeEditor : UITypeEditor
  {
    protected Type parentComponentType;
    protected IServiceProvider serviceProvider;
    protected IWindowsFormsEditorService editorService;

    public const string NoneItem = "(none)";

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    protected virtual ArrayList GetValues(object instance)
    {
      ArrayList result = new ArrayList();
      result.Add(NoneItem);
      IContainer container = GetContainer(instance);
      if (container != null && parentComponentType != null)
        foreach (IComponent component in container.Components)
          if (parentComponentType.IsInstanceOfType(component) && IsVisible(component))
            result.Add(component);
      return result;
    }

    /// <summary>
    /// The text of a list item: a component's site name, else the item's own text.
    /// </summary>
    protected virtual string GetDisplayText(object value)
    {
      IComponent component = value as IComponent;
      if (component != null && component.Site != null)
        return component.Site.Name;
      return value == null ? string.Empty : value.ToString();
    }

    private static bool IsVisible(IComponent component)
    {
      PropertyDescriptor visible = TypeDescriptor.GetProperties(component)["DesignTimeVisible"];
      return visible == null || (bool)visible.GetValue(component);
    }

    protected IContainer GetContainer(object instance)
    {
      IDesignerHost host = serviceProvider == null ? null : (IDesignerHost)serviceProvider.GetService(typeof(IDesignerHost));
      if (host != null)
        return host.Container;
      IComponent component = instance as IComponent;
      return component != null && component.Site != null ? component.Site.Container : null;
    }

    /// <summary>
    /// "(none)" gives null; a component is taken as it is.
    /// </summary>
    protected virtual void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
    {
      if (listItem is string && (string)listItem == NoneItem)
        value = null;
      else
        value = listItem;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      serviceProvider = provider;
      editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (editorService == null)
        return value;
      ListBox list = new ListBox();
      list.BorderStyle = BorderStyle.None;
      list.DisplayMember = "";
      list.FormattingEnabled = true;
      list.Format += delegate(object sender, ListControlConvertEventArgs e) {
        e.Value = GetDisplayText(e.ListItem);
      };
      foreach (object item in GetValues(context != null ? context.Instance : null))
        list.Items.Add(item);
      if (value != null)
        list.SelectedItem = value;
      list.Click += delegate { editorService.CloseDropDown(); };
      editorService.DropDownControl(list);
      if (list.SelectedItem != null)
        SetValue(context, list.SelectedItem, ref value);
      return value;
    }
  }

  /// <summary>
  /// Converter of reference properties: the property grid lists the components of the property's
  /// type by site name, and a name converts back to its component.
  /// </summary>
  public class ParentTypeConverter : ReferenceConverter
  {
    public ParentTypeConverter(Type type)
      : base(type)
    {
    }
  }

  /// <summary>
  /// The connection list with "New...": that item opens the connection editor form and, on OK,
  /// adds the new connection to the designer's container.
  /// </summary>
  public abstract class DbConnectionEditor : ParentTypeEditor
  {
    public const string NewItem = "New...";

    public abstract ConnectionHelperService ConnectionHelperService { get; }

    /// <summary>
    /// The project of the designer, when the host gives one.
    /// </summary>
    protected IIdeProject Project
    {
      get { return IdeFactory.CreateProject(serviceProvider); }
    }

    protected override ArrayList GetValues(object instance)
    {
      if (parentComponentType == null)
        parentComponentType = ConnectionHelperService.CreateConnection().GetType();
      ArrayList result = base.GetValues(instance);
      result.Add(NewItem);
      return result;
    }

    protected override void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
    {
      if (listItem is string && (string)listItem == NewItem) {
        ConnectionEditorForm form = ConnectionHelperService.CreateConnectionEditorForm(serviceProvider);
        form.SetConnectionHelper(ConnectionHelperService);
        IDbConnection connection = ConnectionHelperService.CreateConnection();
        form.Component = (IComponent)connection;
        if (form.ShowDialog() == DialogResult.OK) {
          IDesignerHost host = serviceProvider == null ? null : (IDesignerHost)serviceProvider.GetService(typeof(IDesignerHost));
          if (host != null)
            host.Container.Add((IComponent)connection, DesignUtils.GetUniqueSiteName(host, ConnectionHelperService.ConnectionBaseName, false));
          value = connection;
        }
      }
      else
        base.SetValue(context, listItem, ref value);
    }
  }

  /// <summary>
  /// The connection editor of the smart-tag lists: its helper comes from the designer of the
  /// component whose list is open.
  /// </summary>
  public class DbConnectionActionListEditor : DbConnectionEditor
  {
    private ConnectionHelperService helper;

    public override ConnectionHelperService ConnectionHelperService
    {
      get { return helper; }
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      DesignerActionList list = context == null ? null : context.Instance as DesignerActionList;
      IComponent component = list != null ? list.Component : null;
      IDesignerHost host = component == null || component.Site == null ? null : (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
      IServiceProvider designer = host == null ? null : host.GetDesigner(component) as IServiceProvider;
      helper = designer == null ? null : (ConnectionHelperService)designer.GetService(typeof(ConnectionHelperService));
      if (helper == null && component != null && component.Site != null)
        helper = (ConnectionHelperService)component.Site.GetService(typeof(ConnectionHelperService));
      if (helper == null)
        return value;
      return base.EditValue(context, provider, value);
    }
  }

  /// <summary>
  /// A checked list of the columns of the edited table; the checked names are joined with ';'.
  /// </summary>
  public abstract class DbDataTableFieldsEditor : UITypeEditor
  {
    protected abstract string[] GetCheckedItems(object instance);

    protected virtual string[] GetItems(object instance)
    {
      DataTable table = instance as DataTable;
      if (table == null)
        return new string[0];
      string[] names = new string[table.Columns.Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = table.Columns[i].ColumnName;
      return names;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (service == null || context == null)
        return value;
      CheckedListBox list = new CheckedListBox();
      list.CheckOnClick = true;
      list.BorderStyle = BorderStyle.None;
      FillList(list, context.Instance);
      service.DropDownControl(list);
      return JoinChecked(list);
    }

    /// <summary>
    /// Lists the items and checks those GetCheckedItems names (case-insensitive).
    /// </summary>
    public void FillList(CheckedListBox list, object instance)
    {
      string[] checkedItems = GetCheckedItems(instance) ?? new string[0];
      foreach (string item in GetItems(instance)) {
        bool isChecked = Array.Exists(checkedItems, s => string.Equals(s.Trim(), item, StringComparison.OrdinalIgnoreCase));
        list.Items.Add(item, isChecked);
      }
    }

    public static string JoinChecked(CheckedListBox list)
    {
      string[] names = new string[list.CheckedItems.Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = (string)list.CheckedItems[i];
      return string.Join(";", names);
    }
  }

  /// <summary>
  /// The fields the table reads back after an update: the user's own choice comes from
  /// GetUserCheckedItems.
  /// </summary>
  public abstract class DbDataTableRefreshFieldsEditor : DbDataTableFieldsEditor
  {
    protected abstract string[] GetUserCheckedItems(object instance);

    protected override string[] GetCheckedItems(object instance)
    {
      return GetUserCheckedItems(instance);
    }
  }

  public class DataTableMappingCollectionEditor : CollectionEditor
  {
    public DataTableMappingCollectionEditor()
      : base(typeof(System.Data.Common.DataTableMappingCollection))
    {
    }

    protected override Type CreateCollectionItemType()
    {
      return typeof(System.Data.Common.DataTableMapping);
    }
  }

  /// <summary>
  /// A drop-down of database objects with an "all schemas" check box above the list.
  /// </summary>
  public abstract class DropDownDatadaseObjectEditor : UITypeEditor
  {
    private bool dynamicValueList;

    protected abstract IList GetItems(bool allSchemas, object instance);

    protected bool DynamicValueList
    {
      get { return dynamicValueList; }
      set { dynamicValueList = value; }
    }

    protected virtual string CheckText
    {
      get { return "All Schemas"; }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (service == null || context == null)
        return value;
      object instance = context.Instance;
      ListBox list = new ListBox();
      list.BorderStyle = BorderStyle.None;
      Panel panel = CreatePanel(CheckText, list, delegate(bool allSchemas) {
        list.Items.Clear();
        try {
          foreach (object item in GetItems(allSchemas, instance))
            list.Items.Add(item);
        }
        catch (Exception ex) {
          MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      });
      list.Click += delegate { service.CloseDropDown(); };
      service.DropDownControl(panel);
      return list.SelectedItem != null ? list.SelectedItem.ToString() : value;
    }

    /// <summary>
    /// The drop-down of the object editors: the list under a check box for all schemas; fill
    /// fills the list now and again whenever the box changes.
    /// </summary>
    internal static Panel CreatePanel(string checkText, ListBox list, Action<bool> fill)
    {
      Panel panel = new Panel();
      CheckBox all = new CheckBox();
      all.Text = checkText;
      all.Dock = DockStyle.Top;
      list.Dock = DockStyle.Fill;
      panel.Controls.Add(list);
      panel.Controls.Add(all);
      panel.Height = 200;
      fill(false);
      all.CheckedChanged += delegate { fill(all.Checked); };
      return panel;
    }
  }

  /// <summary>
  /// Several database objects at once; the result is the checked names, each in double quotes,
  /// joined with ';'.
  /// </summary>
  public abstract class DropDownDatabaseObjectMultiselectEditor : UITypeEditor
  {
    private bool dynamicValueList;

    protected abstract IList GetItems(bool allSchemas, object instance);

    protected abstract string[] GetCheckedItems(object instance);

    protected bool DynamicValueList
    {
      get { return dynamicValueList; }
      set { dynamicValueList = value; }
    }

    protected virtual string CheckText
    {
      get { return "All Schemas"; }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (service == null || context == null)
        return value;
      object instance = context.Instance;
      string[] checkedItems = GetCheckedItems(instance) ?? new string[0];
      CheckedListBox list = new CheckedListBox();
      list.CheckOnClick = true;
      Panel panel = DropDownDatadaseObjectEditor.CreatePanel(CheckText, list, delegate(bool allSchemas) {
        list.Items.Clear();
        foreach (object item in GetItems(allSchemas, instance))
          list.Items.Add(item, Array.IndexOf(checkedItems, item.ToString()) >= 0);
      });
      service.DropDownControl(panel);
      string[] names = new string[list.CheckedItems.Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = "\"" + list.CheckedItems[i] + "\"";
      return string.Join(";", names);
    }
  }
}
