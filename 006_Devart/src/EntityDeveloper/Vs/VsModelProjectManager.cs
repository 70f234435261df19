/*
 * Keeps per-model-project state for the Visual Studio host, with every dictionary keyed by the
 * ModelProject: its IVsHierarchy, its EnvDTE ProjectItem, a model notification subscription and a
 * list of pending renames. A lazily created single instance hooks the model project Opened, Closed
 * and Saved events in Init. AddModelProject and AddProjectItem fill the dictionaries, and
 * OnChangingObject collects renames reported by a sync service. On save, those renames are applied
 * as refactoring to the generated code items before the custom tool is run again, and
 * OnModelProjectClosed drops the project from all four dictionaries. CodeGenerationService chooses
 * a generation service from the model file's extension, and the FindElement helpers walk the code
 * model recursively.
 */
namespace Devart.EntityDeveloper.Vs
{
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Devart.Shell;

#endregion

    internal sealed partial class VsModelProjectManager
    {
        /// <summary>
        /// Single instance, created on first read of Current.
        /// </summary>
        private static VsModelProjectManager _Current;

        /// <summary>
        /// Filled by AddModelProject; GetVsHierarchy indexes it directly, so asking for an
        /// unregistered project throws KeyNotFoundException.
        /// </summary>
        private Dictionary<global::EntityDeveloper.Project.ModelProject, IVsHierarchy> _modelProjectVsHierarchies;
        /// <summary>
        /// Renames collected since the last save; the save handler clears a list after each
        /// refactoring attempt.
        /// </summary>
        private Dictionary<global::EntityDeveloper.Project.ModelProject, List<RefactoringModelObject>> _modelProjectRenamedModelObjects = null;

        /// <summary>
        /// Filled by AddProjectItem; Dictionary.Add throws ArgumentException if the same model
        /// project is added twice.
        /// </summary>
        private Dictionary<global::EntityDeveloper.Project.ModelProject, ProjectItem> _modelProjectProjectItems;

        /// <summary>
        /// Maps a lowercase model file extension to the custom tool name that AddProjectItem writes
        /// into the item's CustomTool property.
        /// </summary>
        private Dictionary<string, string> _modelFileExts;
        /// <summary>
        /// Subscriptions started in AddModelProject and stopped in OnModelProjectClosed.
        /// </summary>
        private Dictionary<global::EntityDeveloper.Project.ModelProject, global::EntityDeveloper.Subscription> _modelXmlNotificationSubscriptions;

        internal static VsModelProjectManager Current
        {
            get
            {
                if (_Current == null)
                    _Current = new VsModelProjectManager();

                return _Current;
            }
        }

        private VsModelProjectManager()
        {
            _modelProjectVsHierarchies = new Dictionary<global::EntityDeveloper.Project.ModelProject, IVsHierarchy>();
            _modelProjectProjectItems = new Dictionary<global::EntityDeveloper.Project.ModelProject, ProjectItem>();

            _modelXmlNotificationSubscriptions = new Dictionary<global::EntityDeveloper.Project.ModelProject, global::EntityDeveloper.Subscription>();

            _modelProjectRenamedModelObjects = new Dictionary<global::EntityDeveloper.Project.ModelProject, List<RefactoringModelObject>>();
            _modelFileExts = new Dictionary<string, string>();
            // Keys are lowercased so that lookups with a lowercased extension match.
            _modelFileExts.Add(".lqml".ToLowerInvariant(), "DevartLinqToSqlGenerator");
            _modelFileExts.Add(".edml".ToLowerInvariant(), "DevartEfGenerator");
            _modelFileExts.Add(".hbml".ToLowerInvariant(), "DevartHibernateGenerator");
            _modelFileExts.Add(".daml".ToLowerInvariant(), "DevartDataAccessGenerator");
            _modelFileExts.Add(".efml".ToLowerInvariant(), "DevartEFCoreGenerator");

        }

        internal void Init()
        {
            // The Opened handler does nothing; registration happens through AddModelProject and
            // AddProjectItem.
            global::EntityDeveloper.Project.ModelProject.Opened += OnModelProjectOpened;
            global::EntityDeveloper.Project.ModelProject.Closed += OnModelProjectClosed;
            global::EntityDeveloper.Project.ModelProject.Saved += OnModelProjectSaved;
        }

        /// <summary>
        /// Must run before any change is reported for the project, because OnChangingObject indexes
        /// the rename list without checking; a second call for the same project throws from
        /// Dictionary.Add.
        /// </summary>
        internal void AddModelProject(global::EntityDeveloper.Project.ModelProject modelProject, IVsHierarchy vsHierarchy)
        {
            _modelProjectVsHierarchies.Add(modelProject, vsHierarchy);
            _modelProjectRenamedModelObjects.Add(modelProject, new List<RefactoringModelObject>());
            // The sync service turns model notifications into ChangingObject events that carry
            // rename information.
            VsModelProjectSyncService syncService = new VsModelProjectSyncService(modelProject, global::EntityDeveloper.Services.GetNotificationMediator(modelProject.Model));

            syncService.ChangingObject += OnChangingObject;

            global::EntityDeveloper.ModelServices.NotificationSubscription subscription = new global::EntityDeveloper.ModelServices.NotificationSubscription(syncService);
            // Passing true starts notifications; OnModelProjectClosed passes false to stop them.
            subscription.Subscribe(modelProject.Model, true);
            _modelXmlNotificationSubscriptions.Add(modelProject, subscription);
        }

        internal IVsHierarchy GetVsHierarchy(global::EntityDeveloper.Project.ModelProject modelProject)
        {
            return _modelProjectVsHierarchies[modelProject];
        }

        internal ProjectItem GetProjectItem(global::EntityDeveloper.Project.ModelProject modelProject)
        {
            return _modelProjectProjectItems[modelProject];
        }

        /// <summary>
        /// When update is true, the item's CustomTool is matched to the model extension; for
        /// example "Model.edml" gets "DevartEfGenerator". An unknown extension leaves the property
        /// untouched, and the item is registered either way.
        /// </summary>
        internal void AddProjectItem(global::EntityDeveloper.Project.ModelProject modelProject, ProjectItem projectItem, bool update)
        {
            if (update)
            {
                // Only the item's first file name decides the extension.
                string ext = Path.GetExtension(projectItem.FileNames[0]).ToLowerInvariant();
                string toolName;
                if (_modelFileExts.TryGetValue(ext, out toolName))
                {
                    EnvDTE.Property property = projectItem.Properties.Item("CustomTool");

                    if (property != null)
                    {
                        string value = property.Value as string;

                        // Case-sensitive comparison, and a null current value counts as different,
                        // so the property is written only when it actually changes.
                        if (!string.Equals(value, toolName))
                        {
                            property.Value = toolName;
                        }
                    }
                }
            }

            _modelProjectProjectItems.Add(modelProject, projectItem);
        }

        /// <summary>
        /// Builds a new FileChangesSuspender from the running document table and file change
        /// services on every call. It throws if no project item is registered, and returns null for
        /// an extension outside the five handled.
        /// </summary>
        internal VsCodeGenerationService CodeGenerationService(global::EntityDeveloper.Project.ModelProject modelProject)
        {
            IServiceProvider provider = EntityDeveloperPackage.DefaultServiceProvider;
            FileChangesSuspender fileChangesSuspender = new FileChangesSuspender(provider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable,
                provider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx);

            ProjectItem projectItem = _modelProjectProjectItems[modelProject];
            string ext = Path.GetExtension(projectItem.FileNames[0]).ToLowerInvariant();
            // The extension is already lowercased, so these ignore-case comparisons behave like
            // plain matches.
            if (string.Equals(ext, ".lqml", StringComparison.CurrentCultureIgnoreCase))
            {
                return new LinqVsCodeGenerationService(projectItem, modelProject.Model, fileChangesSuspender);
            }
            else if (string.Equals(ext, ".edml", StringComparison.CurrentCultureIgnoreCase))
            {
                return new EntityVsCodeGenerationService(projectItem, modelProject.Model, fileChangesSuspender);
            }
            else if (string.Equals(ext, ".efml", StringComparison.CurrentCultureIgnoreCase))
            {
                return new EFCoreVsCodeGenerationService(projectItem, modelProject.Model, fileChangesSuspender);
            }
            else if (string.Equals(ext, ".hbml", StringComparison.CurrentCultureIgnoreCase))
            {
                return new HibernateVsCodeGenerationService(projectItem, modelProject.Model, fileChangesSuspender);
            }
            else if (string.Equals(ext, ".daml", StringComparison.CurrentCultureIgnoreCase))
            {
                return new DataAccessVsCodeGenerationService(projectItem, modelProject.Model, fileChangesSuspender);
            }
            return null;
        }

        /// <summary>
        /// The subscription indexer throws KeyNotFoundException if AddModelProject never ran for
        /// this project; the other Remove calls tolerate missing keys.
        /// </summary>
        private void OnModelProjectClosed(global::EntityDeveloper.Project.ModelProject modelProject)
        {
            _modelProjectVsHierarchies.Remove(modelProject);

            _modelProjectProjectItems.Remove(modelProject);
            _modelProjectRenamedModelObjects.Remove(modelProject);
            // Stops notifications before the entry is dropped, so no further model changes reach
            // the sync service.
            _modelXmlNotificationSubscriptions[modelProject].Subscribe(modelProject.Model, false);
            _modelXmlNotificationSubscriptions[modelProject] = null;
            _modelXmlNotificationSubscriptions.Remove(modelProject);
        }

        /// <summary>
        /// Does nothing for a model project without a registered project item.
        /// </summary>
        private void OnModelProjectSaved(global::EntityDeveloper.Project.ModelProject modelProject)
        {
            ProjectItem projectItem;
            if (_modelProjectProjectItems.TryGetValue(modelProject, out projectItem))
            {
                // The previous EventsSuspended value is kept and restored in the finally block, so
                // an outer suspension is not lost.
                bool eventsSuspended = modelProject.EventsSuspended;
                modelProject.EventsSuspended = true;
                // When the option is off, renames are not applied and stay in the list for a later
                // save.
                if ((bool)ServiceManager.Options.GetValue("GeneralOptions", "RefactoringRenamedObjects"))
                {
                    List<RefactoringModelObject> refactoringObjects = _modelProjectRenamedModelObjects[modelProject];

                    try
                    {
                        // Skipped when nothing was renamed or while the custom tool is already
                        // running.
                        if (refactoringObjects.Count > 0 && !modelProject.RunningCustomTool)
                        {
                            Solution solution = projectItem.DTE.Solution;
                            List<ProjectItem> items = new List<ProjectItem>();

                            // With no generated files listed in the settings, every child item of
                            // the model item is refactored; otherwise each listed file is looked
                            // up in the solution and any that are not found are skipped.
                            if (modelProject.Model.Settings.GeneratedFiles.Count == 0)
                            {
                                foreach (ProjectItem item in projectItem.ProjectItems)
                                {
                                    items.Add(item);
                                }
                            }
                            else
                            {
                                ProjectItem item = null;
                                foreach (global::EntityDeveloper.TemplateEngine.GeneratedFile file in modelProject.Model.Settings.GeneratedFiles)
                                {
                                    item = SolutionExtensions.FindProjectItem(solution, projectItem, file);
                                    if (item != null)
                                    {
                                        items.Add(item);
                                    }
                                }
                            }
                            // The converter chosen for this model turns the recorded renames into
                            // objects the refactoring helper consumes.
                            var refObjs =
                                ModelObjectsRefactoringConverterFactory.Instance.GetConverter(modelProject.Model).Convert(refactoringObjects);
                            VsModelRefactoringHelper.Refactoring(items, refObjs);
                        }
                    }
                    catch (Exception)
                    {
                        global::EntityDeveloper.ErrorList.AddModelEntry(modelProject.Model,
                            "An error occurred when trying to refactor the renamed model objects. The renaming refactoring process must have failed.", ErrorCategory.Error);
                    }
                    finally
                    {
                        // Cleared even after a failure, so the same renames are not replayed on
                        // the next save.
                        refactoringObjects.Clear();
                    }
                }

                try
                {
                    try
                    {
                        // Regenerates code from the saved model; a COMException from the run is
                        // swallowed.
                        ProjectItemExtensions.RunCustomTool(projectItem);
                    }
                    catch (COMException)
                    {
                    }
                }
                finally
                {
                    modelProject.EventsSuspended = eventsSuspended;
                }
            }
        }

        private void OnModelProjectOpened(global::EntityDeveloper.Project.ModelProject modelProject)
        {
        }

        /// <summary>
        /// Records each rename once per model object and property, comparing model objects by
        /// reference. Renaming the same entity's Name twice before a save keeps only the first
        /// recorded entry. The sender must be a VsModelProjectSyncService whose ModelProject was
        /// registered.
        /// </summary>
        private void OnChangingObject(object sender, RefactoringObjectEventEventArgs args)
        {
            RefactoringObjectEventEventArgs rargs = args;
            List<RefactoringModelObject> list = _modelProjectRenamedModelObjects[
                ((sender as VsModelProjectSyncService).ModelProject as global::EntityDeveloper.Project.ModelProject)];
            if (!list.Exists(
                delegate(RefactoringModelObject o)
                {
                    return (object)o.ModelObject == (object)rargs.RefactoringObject.ModelObject && o.PropertyName == rargs.RefactoringObject.PropertyName;
                }))
            {
                list.Add(rargs.RefactoringObject);
            }
        }

        /// <summary>
        /// Depth-first search returning the first element of the requested kind with the given
        /// name, or null. An element of that kind with another name is not searched inside;
        /// elements of other kinds are searched through the members of namespaces and types.
        /// </summary>
        private CodeElement FindElement(CodeElements codeElements, vsCMElement element, string name)
        {
            if (codeElements != null)
            {
                foreach (CodeElement codeElement in codeElements)
                {
                    if (codeElement.Kind == element)
                    {
                        if (codeElement.Name == name)
                            return codeElement;
                        continue;
                    }

                    CodeElement foundInMembersElement = FindElement(GetMembers(codeElement), element, name);
                    if (foundInMembersElement != null)
                        return foundInMembersElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as FindElement, except that import statements are skipped.
        /// </summary>
        private CodeElement FindPrimaryElement(CodeElements codeElements, vsCMElement element, string name)
        {
            if (codeElements != null)
            {
                foreach (CodeElement codeElement in codeElements)
                {
                    if (codeElement.Kind == vsCMElement.vsCMElementImportStmt)
                        continue;

                    if (codeElement.Kind == element)
                    {
                        if (codeElement.Name == name)
                            return codeElement;
                        continue;
                    }

                    CodeElement foundInMembersElement = FindPrimaryElement(GetMembers(codeElement), element, name);
                    if (foundInMembersElement != null)
                        return foundInMembersElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Only namespaces and types expose members; any other element returns null, which the
        /// search methods treat as having no children.
        /// </summary>
        private CodeElements GetMembers(CodeElement codeElement)
        {
            CodeElements elements = null;
            if (codeElement is CodeNamespace)
            {
                elements = (codeElement as CodeNamespace).Members;
            }
            else if (codeElement is CodeType)
            {
                elements = (codeElement as CodeType).Members;
            }
            return elements;
        }
    }
}
