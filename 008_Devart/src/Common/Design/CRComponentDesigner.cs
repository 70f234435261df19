/*
 * The designer bases of the data components. CRComponentDesigner builds the verbs through
 * CreateVerbs, follows the component change service (added, removed and changed components) and
 * reports its own changes. DbDesignerActionList is the smart-tag list every component designer
 * uses. ComponentEventMonitor clears the reference properties of designed components when the
 * component they point to is removed from the designer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  public abstract class CRComponentDesigner : ComponentDesigner, IServiceProvider
  {
    /// <summary>
    /// The host's change service, taken in Initialize; null when the component is not sited.
    /// </summary>
    protected IComponentChangeService ccs;
    private DesignerVerbCollection verbs;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
      if (ccs != null) {
        ccs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
        ccs.ComponentRemoved += new ComponentEventHandler(ComponentRemoved);
        ccs.ComponentAdded += new ComponentEventHandler(ComponentAdded);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && ccs != null) {
        ccs.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
        ccs.ComponentRemoved -= new ComponentEventHandler(ComponentRemoved);
        ccs.ComponentAdded -= new ComponentEventHandler(ComponentAdded);
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Derived designers add their verbs here; the collection is built once, on the first read
    /// of Verbs.
    /// </summary>
    protected virtual void CreateVerbs(DesignerVerbCollection verbs)
    {
    }

    public override DesignerVerbCollection Verbs
    {
      get
      {
        if (verbs == null) {
          verbs = new DesignerVerbCollection();
          CreateVerbs(verbs);
        }
        return verbs;
      }
    }

    protected virtual void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
    }

    protected virtual void ComponentRemoved(object sender, ComponentEventArgs ce)
    {
    }

    protected virtual void ComponentAdded(object sender, ComponentEventArgs ce)
    {
    }

    /// <summary>
    /// Tells the host that the whole component has changed, so it is marked dirty and
    /// serialized again.
    /// </summary>
    protected void ComponentChanged()
    {
      if (ccs != null) {
        ccs.OnComponentChanging(Component, null);
        ccs.OnComponentChanged(Component, null, null, null);
      }
    }

    object IServiceProvider.GetService(Type serviceType)
    {
      return GetService(serviceType);
    }

    /// <summary>
    /// The IDE's dialog owner when there is one, so dialogs open over the designer.
    /// </summary>
    protected IWin32Window DialogOwner
    {
      get
      {
        System.Windows.Forms.Design.IUIService ui = (System.Windows.Forms.Design.IUIService)GetService(typeof(System.Windows.Forms.Design.IUIService));
        return ui == null ? null : ui.GetDialogOwnerWindow();
      }
    }
  }

  public class DbDesignerActionList : DesignerActionList
  {
    protected ComponentDesigner designer;

    public DbDesignerActionList(ComponentDesigner designer)
      : base(designer.Component)
    {
      this.designer = designer;
    }
  }

  /// <summary>
  /// Follows the removal of components for one designed type: when a removed component is the
  /// value of one of the watched properties of a component of that type, the property is reset
  /// to null through its descriptor, so the change is serialized.
  /// </summary>
  public class ComponentEventMonitor
  {
    private static readonly Hashtable monitors = new Hashtable();

    private readonly IComponentChangeService ccs;
    private readonly Type componentType;
    private readonly bool includeDerived;
    private readonly PropertyInfo[] properties;

    private ComponentEventMonitor(IComponentChangeService ccs, Type componentType, bool includeDerived, PropertyInfo[] properties)
    {
      this.ccs = ccs;
      this.componentType = componentType;
      this.includeDerived = includeDerived;
      this.properties = properties;
      ccs.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
    }

    /// <summary>
    /// One monitor serves each change service and type; a second registration returns the first
    /// monitor. A null service gives null.
    /// </summary>
    public static ComponentEventMonitor RegisterEvent(IComponentChangeService ccs, Type componentType, bool includeDerived, PropertyInfo[] properties)
    {
      if (ccs == null)
        return null;
      lock (monitors) {
        Hashtable byType = (Hashtable)monitors[ccs];
        if (byType == null) {
          byType = new Hashtable();
          monitors[ccs] = byType;
        }
        ComponentEventMonitor monitor = (ComponentEventMonitor)byType[componentType];
        if (monitor == null) {
          monitor = new ComponentEventMonitor(ccs, componentType, includeDerived, properties);
          byType[componentType] = monitor;
        }
        return monitor;
      }
    }

    private bool Watches(object component)
    {
      if (component == null)
        return false;
      Type type = component.GetType();
      return type == componentType || (includeDerived && componentType.IsAssignableFrom(type));
    }

    private void OnComponentRemoving(object sender, ComponentEventArgs e)
    {
      IComponent removed = e.Component;
      if (removed == null || removed.Site == null || removed.Site.Container == null)
        return;
      foreach (IComponent component in removed.Site.Container.Components) {
        if (component == removed || !Watches(component))
          continue;
        foreach (PropertyInfo property in properties) {
          if (property == null || !property.CanRead)
            continue;
          if (property.GetValue(component, null) == removed) {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(component)[property.Name];
            if (descriptor != null && !descriptor.IsReadOnly)
              descriptor.SetValue(component, null);
          }
        }
      }
    }
  }

  /// <summary>
  /// Cursors used while the designers wait for the server.
  /// </summary>
  public static class SqlCursors
  {
    public static Cursor WaitCursor
    {
      get { return Cursors.WaitCursor; }
    }
  }

  /// <summary>
  /// An object that carries the designer host it belongs to.
  /// </summary>
  public interface IDesignerHostProvider
  {
    IDesignerHost DesignerHost { get; set; }
  }
}
