using System.Collections.Generic;
using System.Data;
using System.Xml;
using Devart.Data.DB2;
using Microsoft.SqlServer.Dts.Runtime;
using Xunit;

namespace Devart.SSIS.DB2.Tests
{
    public class ConnectionManagerTests
    {
        private class Events : IDTSInfoEvents
        {
            public readonly List<string> Errors = new List<string>();

            public void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext)
            {
                Errors.Add(description);
            }
        }

        [Fact]
        public void SavesLoadsValidatesAndAcquires()
        {
            DB2ConnectionStringBuilder settings = new DB2ConnectionStringBuilder(SsisHost.ConnectionString);
            DB2ConnectionManager saved = new DB2ConnectionManager { ConnectionString = SsisHost.ConnectionString };
            XmlDocument doc = new XmlDocument();
            saved.SaveToXML(doc, new Events());

            // The password is kept apart from the connection string, as a sensitive element.
            Assert.DoesNotContain("Password", doc.SelectSingleNode("DB2ConnectionManager/ConnectionString").InnerText);
            XmlElement password = (XmlElement)doc.SelectSingleNode("DB2ConnectionManager/Password");
            Assert.Equal("1", password.GetAttribute("Sensitive"));
            Assert.Equal(settings.GetPassword(), password.InnerText);

            DB2ConnectionManager loaded = new DB2ConnectionManager();
            loaded.LoadFromXML(doc.DocumentElement, new Events());
            Assert.Equal(DTSExecResult.Success, loaded.Validate(new Events()));

            DB2Connection connection = (DB2Connection)loaded.AcquireConnection(null);
            SsisHost.OpenBehindLicence(connection);
            using (DB2Command command = new DB2Command("SELECT 1 FROM SYSIBM.SYSDUMMY1", connection))
                Assert.Equal(1, System.Convert.ToInt32(command.ExecuteScalar()));
            loaded.ReleaseConnection(connection);
            Assert.Equal(ConnectionState.Closed, connection.State);

            // Without its password element the manager does not validate.
            doc.DocumentElement.RemoveChild(password);
            DB2ConnectionManager noPassword = new DB2ConnectionManager();
            noPassword.LoadFromXML(doc.DocumentElement, new Events());
            Events events = new Events();
            Assert.Equal(DTSExecResult.Failure, noPassword.Validate(events));
            Assert.Equal(new[] { "No login password specified." }, events.Errors);
        }
    }
}
