using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using Devart.SSIS.DB2.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Xunit;

namespace Devart.SSIS.DB2.Tests
{
    public class DesignerTests
    {
        /// <summary>
        /// Without a display the test starts its own Xvfb (killed at the end) and points DISPLAY at it.
        /// </summary>
        private static Process StartDisplay()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return null;
            Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":87 -screen 0 1024x768x24") { UseShellExecute = false });
            Thread.Sleep(1000);
            Environment.SetEnvironmentVariable("DISPLAY", ":87");
            return xvfb;
        }

        [Fact]
        public void SourceEditorListsTablesViewsAndColumns()
        {
            SsisHost.Execute("DROP VIEW IF EXISTS ssis_ed_view");
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_ed_table");
            SsisHost.Execute("CREATE TABLE ssis_ed_table (id INTEGER NOT NULL, note VARCHAR(10))");
            SsisHost.Execute("CREATE VIEW ssis_ed_view AS SELECT id FROM ssis_ed_table");

            Process xvfb = StartDisplay();
            try
            {
                Connections connections = new Connections();
                ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
                DB2Source source = new DB2Source();
                IDTSComponentMetaData100 metaData = SsisHost.Create(source, "DB2 Source", manager, new IDTSBufferManager100());

                using (ConnectionManagerEditor editor = ConnectionEditorHost.Helper.CreateEditor(null, metaData, new Variables(), connections, false))
                {
                    editor.Show();
                    Application.DoEvents();

                    TreeNode table = editor.ObjectNodes.Cast<TreeNode>().Single(n => ((ConnectionItemBase)n.Tag).Name == "\"ssis_ed_table\"");
                    TreeNode view = editor.ObjectNodes.Cast<TreeNode>().Single(n => ((ConnectionItemBase)n.Tag).Name == "\"ssis_ed_view\"");
                    Assert.IsType<TableNode>(table.Tag);
                    Assert.IsType<ViewNode>(view.Tag);
                    Assert.Equal(new[] { "\"id\"", "\"note\"" }, table.Nodes.Cast<TreeNode>().Select(n => ((ConnectionItemBase)n.Tag).Name).OrderBy(n => n));

                    // Picking the table writes its SELECT into the command.
                    editor.SelectObject(table);
                    Assert.Equal("SELECT * FROM \"ssis_ed_table\"", editor.CommandText);
                    editor.Close();
                }
            }
            finally
            {
                if (xvfb != null)
                {
                    xvfb.Kill();
                    Environment.SetEnvironmentVariable("DISPLAY", null);
                }
            }
        }
    }
}
