/* The scaffolding command answers the IDE's status query: the scaffold menu is on; over an open
   diagram each scaffold template of the model is a menu item with the template's caption and the
   items past them are hidden; another command group is not its own. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.Runtime.InteropServices;
	using Devart.Shell;
	using global::EntityDeveloper;
	using global::EntityDeveloper.Project;
	using global::EntityDeveloper.TemplateEngine;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Xunit;

	public class ScaffoldingTests
	{
		[Fact]
		public void ScaffoldCommandAnswersItsStatus()
		{
			using (var ws = new Workspace())
			{
				FakeProjectItem item = ws.AddModel("Shop.efml");
				OrmProject project = ModelProjectManager.Instance.Open(item.Path);
				// This buffer holds an OLECMDTEXT: three 4-byte fields (flags, cwActual, cwBuf)
				// take 12 bytes, and 64 UTF-16 characters take 128 more.
				IntPtr text = Marshal.AllocHGlobal(12 + 2 * 64);
				try
				{
					// A single scaffold template is added to the context model, and its action
					// text "Add Controller" is the caption expected later.
					project.Model.ExtendedPropertiesStorage.Add(ExtendedPropertiesOwner.ContextModel, new TemplateExtendedObjectProperty { IsScaffoldProperty = true, ScaffoldAction = "Add Controller" });
					VsModelProjectManager.Current.AssignFile(project, new FakeHierarchy(ws.Project));
					var diagram = new ModelDiagram { Name = "Main" };
					project.Model.Settings.Diagrams.Add(diagram);
					// Opening the diagram gives the service an open diagram window to answer for;
					// the finally block clears that window again.
					EditorFactory.Current.OpenDocument(project, diagram);

					var service = new VsScaffoldingService();
					Guid group = Guids.guidEd_VsCmdSet;
					// One command of the package's command set is queried, with no text buffer.
					var commands = new[] { new OLECMD { cmdID = 0x632 } };
					Assert.Equal(VSConstants.S_OK, service.QueryStatus(ref group, 1, commands, IntPtr.Zero));
					Assert.Equal((uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED), commands[0].cmdf);

					// The header asks for the command's name, sets cwActual to 0, and offers 64
					// characters of room, the size allocated above.
					Marshal.WriteInt32(text, 0, (int)OLECMDTEXTF.OLECMDTEXTF_NAME);
					Marshal.WriteInt32(text, 4, 0);
					Marshal.WriteInt32(text, 8, 64);
					// With one scaffold template in the model, this id must be enabled and carry
					// that template's caption.
					commands[0].cmdID = 0x3000;
					Assert.Equal(VSConstants.S_OK, service.QueryStatus(ref group, 1, commands, text));
					Assert.Equal((uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED), commands[0].cmdf);
					// The caption starts after the 12-byte header.
					Assert.Equal("Add Controller", Marshal.PtrToStringUni(text + 12));

					// The next id lies past the model's one template, so it must come back
					// invisible.
					commands[0].cmdID = 0x3001;
					Assert.Equal(VSConstants.S_OK, service.QueryStatus(ref group, 1, commands, IntPtr.Zero));
					Assert.Equal((uint)OLECMDF.OLECMDF_INVISIBLE, commands[0].cmdf);

					Guid other = Guid.NewGuid();
					// A fresh random group is never the package's, so the service must answer
					// OLECMDERR_E_UNKNOWNGROUP.
					Assert.Equal((int)Constants.OLECMDERR_E_UNKNOWNGROUP, service.QueryStatus(ref other, 1, commands, IntPtr.Zero));
				}
				finally
				{
					// The unmanaged buffer is freed in finally, so a failed assertion does not
					// leak it.
					Marshal.FreeHGlobal(text);
					ServiceManager.Windows.ActiveWindow = null;
					ModelProjectManager.Instance.Close(project);
				}
			}
		}
	}
}
