using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Common.Design
{
  //
  // Base class for Data Adapter Designers
  //
  public abstract class DataAdapterDesignerBase : DataAdapterDesigner
  {
    protected DataAdapterDesignerBase() : base()
    {
    }

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb("Configure Data Adapter...", new EventHandler(ConfigureAdapter)));

      if (DataSetWizardSupport)
      {
        if (DesignUtils.GetDesignOption() != DesignOption.None)
          verbs.Add(new DesignerVerb("DataSet Wizard...", new EventHandler(OnDataSetWizard)));

        verbs.Add(new DesignerVerb("Fill DataSet...", new EventHandler(OnFillDataSet)));
      }

      verbs.Add(new DesignerVerb("Preview Data...", new EventHandler(PreviewData)));
    }

    protected void ConfigureAdapter(object sender, EventArgs e)
    {
      using (DataAdapterEditorForm form = (DataAdapterEditorForm)CreateDataAdapterEditorForm())
      {
        form.Component = Component;
        form.DesignerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
        form.ShowDialog();
      }
    }

    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
      base.OnComponentChanged(sender, ce);
    }

    protected void PreviewData(object sender, EventArgs e)
    {
      DataPreviewForm form = new DataPreviewForm((IDesignerHost)GetService(typeof(IDesignerHost)), null, this);
      form.Component = Component;

      System.Data.Common.DbDataAdapter adapter = Component as System.Data.Common.DbDataAdapter;
      if (adapter != null && adapter.SelectCommand == null)
        throw new Exception("SelectCommand property is not specified.");

      form.Fill(false);

      object commandBuilder = null;
      if (RefreshSchema((Component)Component) == null)
      {
        try
        {
          commandBuilder = CreateCommandBuilder(Component);
        }
        catch
        {
          commandBuilder = null;
        }
      }

      form.ShowDialog();

      if (commandBuilder != null)
        ((IDisposable)commandBuilder).Dispose();
    }

    protected virtual bool DataSetWizardSupport
    {
      get { return true; }
    }

    const string cDatabaseObjectEditor = "Database Object Editor...";
    const string cSQLEditorVerb = "SQL Editor...";
    const string cQueryBuilderVerb = "Query Builder...";

    const string cDebugVerb = "Debug...";
    const string cAddDebugInfoVerb = "Add debug info to routine";
    const string cRemoveDebugInfoVerb = "Remove debug info from routine";

  #if !LITE

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        if (base.ActionLists.Count == 0)
          base.ActionLists.Add(new DataAdapterActionList(this));
        return base.ActionLists;
      }
    }

    protected class DataAdapterActionList : DbDesignerActionList, IServiceProvider
    {
      internal DataAdapterActionList(DataAdapterDesignerBase designer) : base(designer)
      {
      }

      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection items = new DesignerActionItemCollection();

        items.Add(new DesignerActionMethodItem(this, "OnConfigure", "Configure Data Adapter...", "", "Configure DataAdapter", false));

        if (Designer.DataSetWizardSupport)
        {
          if (DesignUtils.GetDesignOption() != DesignOption.None)
            items.Add(new DesignerActionMethodItem(this, "OnDataSetWizard", "DataSet Wizard...", "", "", false));

          items.Add(new DesignerActionMethodItem(this, "OnFillDataSet", "Fill DataSet...", "", "Fill DataSet", false));
        }

        items.Add(new DesignerActionMethodItem(this, "OnPreviewData", "Preview Data...", "", "Preview data", false));

        IdeFactory.CreateIde(this);

        return items;
      }

      public void OnConfigure()
      {
        try
        {
          (designer as DataAdapterDesignerBase).ConfigureAdapter(null, null);

          DesignerActionUIService uiSerivce = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
          uiSerivce.Refresh(Component);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      public void OnDataSetWizard()
      {
        try
        {
          (designer as DataAdapterDesignerBase).OnDataSetWizard(null, null);

          DesignerActionUIService uiSerivce = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
          uiSerivce.Refresh(Component);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      public void OnGenerateDataSet()
      {
        try
        {
          (designer as DataAdapterDesignerBase).OnGenerateDataSet(null, null);

          DesignerActionUIService uiSerivce = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
          uiSerivce.Refresh(Component);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      public void OnPreviewData()
      {
        try
        {
          (designer as DataAdapterDesignerBase).PreviewData(null, null);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      public void OnFillDataSet()
      {
        try
        {
          (designer as DataAdapterDesignerBase).OnFillDataSet(null, null);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      object System.IServiceProvider.GetService(Type serviceType)
      {
        return GetService(serviceType);
      }

      private DataAdapterDesignerBase Designer
      {
        get { return (DataAdapterDesignerBase)designer; }
      }
    }
  #endif // !LITE
  }
}
