/* Server Explorer's Add Connection: the UI control loads a connection string into its fields and
   writes edits back (the shown string masks the password); the connection support opens the
   database, and when that fails it shows the connect form (Cancel rethrows the error). */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.DB2.Tests;
using Devart.Data.DB2.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class ConnectionTests
  {
    private static T Field<T>(Control control, string name) where T : Control
    {
      return (T)control.Controls.Find(name, true).Single();
    }

    [Fact]
    public void ControlLoadsAndSavesTheConnectionProperties()
    {
      DB2ProviderObjectFactory factory = new DB2ProviderObjectFactory();
      DB2ConnectionProperties properties = (DB2ConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
      using (DB2ConnectionUIControl control = (DB2ConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl)))
      {
        properties.Parse("Server=dbhost:50000;Database=SAMPLE;User ID=db2admin;Password=secret;Current Schema=SALES");
        control.Initialize(properties);
        control.LoadProperties();
        Assert.Equal("dbhost:50000", Field<ComboBox>(control, "cbHost").Text);
        Assert.Equal("db2admin", Field<TextBox>(control, "tbUserId").Text);
        Assert.Equal("SALES", Field<ComboBox>(control, "cbSchema").Text);
        Assert.True(properties.IsComplete);

        Field<TextBox>(control, "tbUserId").Text = "other";
        Field<ComboBox>(control, "cbDatabase").Text = "";
        Assert.Equal("other", properties["User ID"]);
        Assert.False(properties.IsComplete);
        string shown = Field<TextBox>(control, "tbConnectionString").Text;
        Assert.Contains("******", shown);
        Assert.DoesNotContain("secret", shown);
        Assert.Contains("secret", properties.ToString());
      }
    }

    [Fact]
    public void SupportOpensTheDatabaseAndPromptsWhenOpeningFails()
    {
      DB2ProviderObjectFactory factory = new DB2ProviderObjectFactory();
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      new DataConnection(support);
      support.ConnectionString = TestDb.ConnectionString;
      Assert.True(support.Open(true));
      Assert.Equal(System.Data.ConnectionState.Open, ((DB2Connection)support.ProviderObject).State);
      support.Close();

      DataConnectionSupport failing = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      new DataConnection(failing);
      failing.ConnectionString = new DB2ConnectionStringBuilder(TestDb.ConnectionString) { Password = "wrong" }.ToString();
      Ui.OnOwnThread(() =>
      {
        using (DialogWatcher watcher = new DialogWatcher(form => DialogResult.Cancel))
        {
          Assert.ThrowsAny<Exception>(() => failing.Open(true));
          Assert.Equal(new[] { "ConnectForm:Connect" }, watcher.Seen);
        }
      });
    }
  }
}
