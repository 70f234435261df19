/*
 * Reports model property changes to listeners and keeps diagram view files in the project named
 * after their diagrams. Before a Name change, or a change to selected namespace, container or
 * entity set properties, OnPropertyChanging reads the current value and raises ChangingObject with
 * it. For diagrams, it stores the name before the change in diagramNewName. OnPropertyChanged uses
 * that stored name to find the existing view file and rename it to the diagram's ViewFile.
 */
using System;
using System.Reflection;

using Devart.Common;
using Devart.ObjectModel;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using EntityDeveloper;
using EntityDeveloper.Common;
using EntityDeveloper.Generators;

using EnvDTE;
using EnvDTE80;
using VSLangProj;
using EntityDeveloper.SourceControl;
using VsWebSite;
using EntityDeveloper.Project;
using Devart.Shell;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Wraps a RefactoringModelObject built from the owner, the property name and the value read
  /// before the change.
  /// </summary>
  internal class RefactoringObjectEventEventArgs : EventArgs
  {
    public RefactoringModelObject RefactoringObject;

    public RefactoringObjectEventEventArgs(ModelObjectBase owner, string propertyName, object value)
    {
      RefactoringObject = new RefactoringModelObject(owner, propertyName, value);
    }
  }

  class VsModelProjectSyncService : SyncServiceBase
  {
    /// <summary>
    /// Holds a diagram's Name as read in OnPropertyChanging, before the change takes effect; it is
    /// reset to empty on every changing event.
    /// </summary>
    string diagramNewName;

    public delegate void RefactoringObjectEventHandler(object sender, RefactoringObjectEventEventArgs e);
    public event VsModelProjectSyncService.RefactoringObjectEventHandler ChangingObject;

    public VsModelProjectSyncService(ModelProject modelProject, NotificationMediator notificationMediator)
      : base(notificationMediator)
    {
      this.ModelProject = modelProject;
    }

    ModelProject modelProject;
    public ModelProject ModelProject
    {
      get { return modelProject; }
      private set { modelProject = value; }
    }

    protected override void OnPropertyChanging(DomModelPropertyChangingEventArgs e)
    {
      diagramNewName = String.Empty;

      if (e.EventArgs.PropertyName == "Name" && e.Owner is ModelDiagram)
        diagramNewName = ((ModelDiagram)e.Owner).Name;

      if (e.EventArgs.PropertyName == "Name" ||
        (e.Owner is ContextModel && (e.EventArgs.PropertyName == "Namespace" || e.EventArgs.PropertyName == "EntityContainerName")) ||
        (e.Owner is ContextModel && (e.EventArgs.PropertyName == "ContextNamespace" || e.EventArgs.PropertyName == "EntityNamespace")) ||
        (e.Owner is ContextModel && e.EventArgs.PropertyName == "DefaultNamespace") ||
        ((e.Owner is BaseClass || e.Owner is EnumType) && e.EventArgs.PropertyName == "Namespace") ||
        (e.Owner is Class && e.EventArgs.PropertyName == "EntitySet"))
      {
        // Only these owner types are reported, and only when the event has a subscriber.
        if (e.Owner is ContextModel || e.Owner is BaseClass || e.Owner is EnumType || e.Owner is global::EntityDeveloper.Property || e.Owner is RelationProperty || e.Owner is EnumTypeMember)
        {
          if (ChangingObject != null)
          {
            Object value = null;

            if (e.EventArgs.PropertyName == "Name")
            {
              value = ((ModelObjectBase) e.Owner).Name;
            }
            else
            {
              // Other properties are read by reflection as public instance properties; if the
              // owner has no such property, no event is raised.
              PropertyInfo pi = e.Owner.GetType().GetProperty(e.EventArgs.PropertyName, BindingFlags.Instance | BindingFlags.Public);
              if (pi == null)
                return;
              value = pi.GetValue(e.Owner, null);
            }

            ChangingObject(this, new RefactoringObjectEventEventArgs((ModelObjectBase)e.Owner, e.EventArgs.PropertyName, value));
          }
        }
      }
    }
    protected override void OnPropertyChanged(DomModelPropertyChangedEventArgs e)
    {
      // Runs only when OnPropertyChanging stored a non-empty diagram name. The comparison ignores
      // case, so a rename that changes only letter case leaves the view file as it is.
      if (e.EventArgs.PropertyName == "Name" && e.Owner is ModelDiagram && !String.IsNullOrEmpty(diagramNewName))
      {
        ModelDiagram diagram = (ModelDiagram)e.Owner;
        if (!String.Equals(diagramNewName, diagram.Name, StringComparison.CurrentCultureIgnoreCase))
        {
          IVsHierarchy vsHierarchy = VsModelProjectManager.Current.FindHierarchy(ModelProject);
          // The path is built from the stored name because the file on disk still carries it, then
          // made relative to the project for the hierarchy lookup.
          string viewFilePath = ModelDiagram.GetViewFilePath(ModelProject.GetModelProjectItem().FileName, diagramNewName);
          viewFilePath = EntityDeveloperHelper.GetProjectRelativeFilePath(ModelProject.GetProject(), viewFilePath);
          
          uint itemId;
          object propObject;
          // Both hierarchy calls return 0 on success; if the file is not found or has no
          // automation object, the rename is skipped without an error.
          if (vsHierarchy.ParseCanonicalName(viewFilePath, out itemId) == 0)
          {
            if (vsHierarchy.GetProperty(itemId,(int)__VSHPROPID.VSHPROPID_ExtObject, out propObject) == 0)
            {
              ProjectItem viewProjectItem = (ProjectItem)propObject;
              viewProjectItem.Name = diagram.ViewFile;
            }
          }
        }
      }
    }
  }
}
