/*
 * The type DB2ConnectionManager names in its UITypeName: the designer creates it, hands it the
 * connection manager and calls New for a manager the user has just added, Edit for one to change.
 * Both show the provider's connect form (the DB2Connection designer's Connect verb) on a connection
 * of the manager; when it connects, its server, database, user and password become the manager's
 * connection string. Cancel leaves the manager as it was.
 */
using System;
using System.Windows.Forms;
using Devart.Data.DB2;
using Devart.Data.DB2.Design;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.DB2.Design;

public class DB2ConnectionManagerUI : IDtsConnectionManagerUI
{
    private ConnectionManager connectionManager;

    public void Initialize(ConnectionManager connectionManager, IServiceProvider serviceProvider)
    {
        this.connectionManager = connectionManager;
    }

    public bool New(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg)
    {
        return Edit(parentWindow, connections, connectionUIArg);
    }

    public bool Edit(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg)
    {
        DB2Connection connection = (DB2Connection)connectionManager.AcquireConnection(null);
        try
        {
            using (ConnectForm form = new ConnectForm(connection))
            {
                if (form.ShowDialog(parentWindow) != DialogResult.OK)
                    return false;
            }
            connectionManager.ConnectionString = connection.ConnectionString;
            return true;
        }
        finally
        {
            connectionManager.ReleaseConnection(connection);
        }
    }

    public void Delete(IWin32Window parentWindow)
    {
    }
}
