/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Design (no registry serves SSIS): the designer
 * service through which a component editor reaches the package's connection managers, the
 * interface through which the designer opens a component's editor (the type a component names in
 * its DtsPipelineComponent UITypeName), and the one through which it makes and edits a connection
 * manager (the type a connection manager names in its DtsConnection UITypeName).
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Design
{
    public interface IDtsConnectionService
    {
        /// <summary>
        /// The package's connection managers (Microsoft.SqlServer.Dts.Runtime.ConnectionManager).
        /// </summary>
        ArrayList GetConnections();
    }
}

namespace Microsoft.SqlServer.Dts.Pipeline.Design
{
    public interface IDtsComponentUI
    {
        void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider);

        /// <summary>
        /// Shows the editor; true when the user accepted the changes.
        /// </summary>
        bool Edit(IWin32Window parentWindow, Variables variables, Connections connections);
    }
}

namespace Microsoft.SqlServer.Dts.Runtime.Design
{
    /// <summary>
    /// What the designer hands to New and Edit besides the package's connections.
    /// </summary>
    public class ConnectionManagerUIArgs
    {
    }

    public interface IDtsConnectionManagerUI
    {
        void Initialize(ConnectionManager connectionManager, IServiceProvider serviceProvider);

        /// <summary>
        /// Sets up a connection manager the user has just added; true when the user accepted it.
        /// </summary>
        bool New(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg);

        /// <summary>
        /// Edits the connection manager; true when the user accepted the changes.
        /// </summary>
        bool Edit(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg);

        void Delete(IWin32Window parentWindow);
    }
}
