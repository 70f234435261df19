/*
 * Stand-in for two Visual Studio data-tools types that the design-time editors test for: the
 * connection dialog's IDataConnectionProperties (Microsoft.Data.ConnectionUI) and the ADO.NET
 * connection properties of DDEX (Microsoft.VisualStudio.Data.AdoDotNet). Visual Studio's assemblies
 * are not served; only the members the editors call are here. Outside Visual Studio no object of
 * these types exists, so the editors' branches for them are not taken.
 */
using System.Data.Common;

namespace Microsoft.Data.ConnectionUI
{
  public interface IDataConnectionProperties
  {
    string ToFullString();
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  public class AdoDotNetConnectionProperties
  {
    private readonly DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();

    public DbConnectionStringBuilder ConnectionStringBuilder
    {
      get { return connectionStringBuilder; }
    }
  }
}
