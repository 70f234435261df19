/* A regenerated file is merged with the user's edits (PlainTextMerger): the user's line stays and
   the model's new property comes in. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System.IO;
	using Xunit;

	public class MergeTests
	{
		[Fact]
		public void RegeneratedFileKeepsTheUsersEdit()
		{
			using (var ws = new Workspace())
			{
				// FilePerClass gives Customer its own Customer.cs, and ForceMerge makes the next
				// run merge that file instead of overwriting it.
				FakeProjectItem item = ws.AddModel("Shop.efml", "FilePerClass=\"true\" OverwriteMode=\"ForceMerge\"");
				var tool = new EFCoreGenerator();
				tool.SetProjectItem(item);
				tool.GenerateCode(item.Path, File.ReadAllText(item.Path), "ShopApp");
				string customer = Path.Combine(ws.Project.Directory, "Customer.cs");
				Assert.NotNull(item.Children.Find("Customer.cs"));

				// The user's method goes right after the generated Name property; Replace needs
				// the exact eight-space indentation, or nothing is inserted and the user-code
				// check fails.
				File.WriteAllText(customer, File.ReadAllText(customer).Replace("        public string Name { get; set; }", "        public string Name { get; set; }\n        public override string ToString() { return Name; } // user code"));
				// The model gains an Email property, so the second run has something new to bring
				// in.
				File.WriteAllText(item.Path, File.ReadAllText(item.Path).Replace("<Property Name=\"Name\" Type=\"string\"/>", "<Property Name=\"Name\" Type=\"string\"/><Property Name=\"Email\" Type=\"string\"/>"));
				// The same tool instance runs again over the edited model and the edited
				// Customer.cs.
				tool.GenerateCode(item.Path, File.ReadAllText(item.Path), "ShopApp");

				string merged = File.ReadAllText(customer);
				Assert.Contains("// user code", merged);
				Assert.Contains("public string Email { get; set; }", merged);
			}
		}
	}
}
