/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Design (no registry serves SSIS): the designer
 * service through which a component editor reaches the package's connection managers.
 */
using System.Collections;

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
