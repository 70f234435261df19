/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Design (no registry serves SSIS): the designer
 * service through which a component editor reaches the package's connection managers, and the
 * interface through which the designer opens a component's editor (the type a component names in
 * its DtsPipelineComponent UITypeName).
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
