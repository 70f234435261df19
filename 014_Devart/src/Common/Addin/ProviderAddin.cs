/*
 * The add-in of a data provider inside the IDE: it adds the provider's components to the toolbox
 * (in the provider's tab) and its commands to the menu: the migration wizard (Labels.Slot1), the
 * licence information (Slot2) and the configuration form (Slot3). The provider's add-in supplies
 * the provider data and the launchers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Devart.Common.Addin
{
  internal abstract class ProviderAddin : AddinBase
  {
    private EnvDTE._DTE application;
    private IServiceProvider serviceProvider;

    /// <summary>
    /// The application (EnvDTE's DTE) may be null here; it is then taken from the service
    /// provider that Initialize gets.
    /// </summary>
    protected ProviderAddin(EnvDTE._DTE application)
    {
      this.application = application;
    }

    internal abstract AddinProviderInfo GetProviderInfo();

    internal abstract void ShowMigrationWizard();

    internal abstract void ShowLicenseDialog();

    internal abstract bool IsMigrationEnabled();

    internal abstract bool IsMigrationDisabled();

    protected abstract Form CreateConfigForm();

    protected virtual ToolboxItem CreateToolboxItem(Type provider, Type component)
    {
      return new ToolboxItem(component);
    }

    /// <summary>
    /// The application object (EnvDTE's DTE) that launchers get; null outside the IDE.
    /// </summary>
    internal EnvDTE._DTE GetApplication()
    {
      if (application == null && serviceProvider != null)
        application = serviceProvider.GetService(typeof(EnvDTE.DTE)) as EnvDTE._DTE;
      return application;
    }

    internal IServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    /// <summary>
    /// Without a command service no command is added; without a toolbox service no item is.
    /// </summary>
    public override void Initialize(IServiceProvider serviceProvider, IMenuCommandService commandService, Guid commandSet)
    {
      this.serviceProvider = serviceProvider;

      if (commandService != null)
      {
        MenuCommand migration = new MenuCommand((sender, e) => ShowMigrationWizard(), new CommandID(commandSet, (int)Labels.Slot1));
        // A provider may have the wizard and yet switch it off.
        migration.Enabled = IsMigrationEnabled() && !IsMigrationDisabled();
        migration.Visible = IsMigrationEnabled();
        commandService.AddCommand(migration);
        commandService.AddCommand(new MenuCommand((sender, e) => ShowLicenseDialog(), new CommandID(commandSet, (int)Labels.Slot2)));
        commandService.AddCommand(new MenuCommand((sender, e) => ShowConfigForm(), new CommandID(commandSet, (int)Labels.Slot3)));
      }

      IToolboxService toolbox = serviceProvider == null ? null : serviceProvider.GetService(typeof(IToolboxService)) as IToolboxService;
      if (toolbox != null)
      {
        string tab = GetProviderInfo().ToolboxTab;
        foreach (ToolboxItem item in GetToolboxItems())
          toolbox.AddToolboxItem(item, tab);
      }
    }

    /// <summary>
    /// One item per listed component whose type loads; a component whose assembly is not
    /// installed is left out. The first listed component is the provider's connection.
    /// </summary>
    internal ToolboxItem[] GetToolboxItems()
    {
      AddinProviderInfo info = GetProviderInfo();
      List<ToolboxItem> items = new List<ToolboxItem>();
      Type provider = info.ComponentTypeNames.Length > 0 ? Type.GetType(info.ComponentTypeNames[0], false) : null;
      foreach (string typeName in info.ComponentTypeNames)
      {
        Type component = Type.GetType(typeName, false);
        if (component != null)
          items.Add(CreateToolboxItem(provider, component));
      }
      return items.ToArray();
    }

    internal void ShowConfigForm()
    {
      using (Form form = CreateConfigForm())
      {
        AddinProviderInfo info = GetProviderInfo();
        form.Text = info.ProductName;
        AddinConfigForm configForm = form as AddinConfigForm;
        if (configForm != null)
          configForm.Fill(info, GetToolboxItems());
        form.ShowDialog();
      }
    }
  }
}
