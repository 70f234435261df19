/* The editor factories open a model: the model's editor factory opens it as a diagram document with
   its .view item beside it, and the view's editor factory brings that diagram back. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.IO;
	using Devart.Shell;
	using global::EntityDeveloper.NetShell;
	using global::EntityDeveloper.Project;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Xunit;

	/// <summary>
	/// Each test runs in its own Workspace, and the using block deletes that folder at the end, so
	/// the documents and the project opened inside must be closed before it ends.
	/// </summary>
	public class EditorTests
	{
		[Fact]
		public void EditorFactoriesOpenAModelAndItsDiagramView()
		{
			using (var ws = new Workspace())
			{
				FakeProjectItem item = ws.AddModel("Shop.edml");
				var hierarchy = new FakeHierarchy(ws.Project);
				IntPtr view, data;
				string caption;
				Guid commandUI;
				int result;

				// The model item is opened with CEF_OPENFILE, and hierarchy.IdOf(item) lets the
				// factory reach the project item; of the out values, only hr and commandUI are
				// checked.
				int hr = ((IVsEditorFactory)EditorFactory.Current).CreateEditorInstance((uint)__VSCREATEEDITORFLAGS.CEF_OPENFILE, item.Path, "", hierarchy, hierarchy.IdOf(item), IntPtr.Zero, out view, out data, out caption, out commandUI, out result);
				// The project is looked up by the model's path after the factory has opened it, so
				// the finally block has a project to close.
				OrmProject project = ModelProjectManager.Instance.GetProjectByFileName(item.Path);
				try
				{
					Assert.Equal(VSConstants.S_OK, hr);
					Assert.Equal(Guids.EdDocumentUI, commandUI);
					// Opening the model must have added a Main.view child under the model item.
					FakeProjectItem viewItem = item.Children.Find("Main.view");
					Assert.NotNull(viewItem);
					Assert.Equal("DevartEfGenerator", item.GetProperty("CustomTool"));
					var document = (EdDocument)ServiceManager.Documents.FindDocument(viewItem.Path);
					// Assert.Same requires the diagram document and the opened project to hold the
					// very same model object, not equal copies.
					Assert.Same(project.Model, document.Model);

					// Clearing the active window first means the next check passes only if the
					// view factory itself activates the document's window.
					ServiceManager.Windows.ActiveWindow = null;
					hr = ((IVsEditorFactory)ViewEditorFactory.Current).CreateEditorInstance((uint)__VSCREATEEDITORFLAGS.CEF_OPENFILE, viewItem.Path, "", hierarchy, hierarchy.IdOf(viewItem), IntPtr.Zero, out view, out data, out caption, out commandUI, out result);
					Assert.Equal(VSConstants.S_OK, hr);
					Assert.Same(document, ((IDocumentWindow)ServiceManager.Windows.ActiveWindow).Document);
				}
				finally
				{
					// The view path is rebuilt from the project directory because viewItem is
					// scoped to the try block; the document is closed unsaved so nothing is
					// written back.
					ServiceManager.Documents.CloseDocument(ServiceManager.Documents.FindDocument(Path.Combine(ws.Project.Directory, "Main.view")), SaveOptions.DoNotSave);
					ServiceManager.Windows.ActiveWindow = null;
					ModelProjectManager.Instance.Close(project);
				}
			}
		}
	}
}
