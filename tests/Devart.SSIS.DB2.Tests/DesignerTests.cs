using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.Data.DB2;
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

        /// <summary>
        /// A manager whose connections open behind the licence check, as the connect form opens them.
        /// </summary>
        private class BehindLicenceManager : DB2ConnectionManager
        {
            protected override IDbConnection InitializeConnection()
            {
                return new BehindLicenceConnection { ConnectionString = ((DB2Connection)base.InitializeConnection()).ConnectionString };
            }
        }

        private class BehindLicenceConnection : DB2Connection
        {
            public override void OpenConnection()
            {
                SsisHost.OpenBehindLicence(this);
            }
        }

        /// <summary>
        /// Calls edit, which shows the connect form, and there types the user and clicks the button;
        /// any other window (an error box) or the form still open after that is closed.
        /// </summary>
        private static bool EditInConnectForm(Func<bool> edit, string user, string button)
        {
            bool clicked = false;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (form != null && clicked)
                        form.Close();
                    else if (form != null && form.Name == "ConnectForm")
                    {
                        clicked = true;
                        form.Controls.Find("edUserId", true)[0].Text = user;
                        ((Button)form.Controls.Find(button, true)[0]).PerformClick();
                    }
                };
                timer.Start();
                return edit();
            }
        }

        [Fact]
        public void ConnectionManagerUISetsTheManagersConnectionThroughTheConnectForm()
        {
            Process xvfb = StartDisplay();
            try
            {
                DB2ConnectionStringBuilder settings = new DB2ConnectionStringBuilder(SsisHost.ConnectionString);
                ConnectionManager manager = new ConnectionManager("{DB2-2}", "DB2 Connection",
                    new BehindLicenceManager { ConnectionString = SsisHost.ConnectionString.Replace("UID=postgres", "UID=nobody") });
                DB2ConnectionManagerUI ui = new DB2ConnectionManagerUI();
                ui.Initialize(manager, null);

                // Connect writes the form's settings into the manager, password included.
                Assert.True(EditInConnectForm(() => ui.New(null, new Connections(), null), settings.UserID, "btConnect"));
                DB2ConnectionManager edited = (DB2ConnectionManager)manager.InnerObject;
                Assert.Equal(settings.UserID, edited.User);
                Assert.Equal(settings.Server, edited.Server);
                Assert.Equal(DTSExecResult.Success, edited.Validate(null));

                // Cancel leaves it as it was.
                Assert.False(EditInConnectForm(() => ui.Edit(null, new Connections(), null), "other", "btCancel"));
                Assert.Equal(settings.UserID, edited.User);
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
