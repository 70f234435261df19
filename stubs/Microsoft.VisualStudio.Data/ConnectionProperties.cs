/*
 * Stand-in for two Visual Studio data-tools types that the design-time editors test for: the
 * connection dialog's IDataConnectionProperties (Microsoft.Data.ConnectionUI) and the ADO.NET
 * connection properties of DDEX (Microsoft.VisualStudio.Data.AdoDotNet). Visual Studio's assemblies
 * are not served; only the members the editors and the DB2 package call are here. Outside Visual
 * Studio no object of these types exists unless a host (a test, an example) makes one.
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
  /// <summary>
  /// The connection properties of an ADO.NET provider: a connection string builder from the
  /// provider's factory (found by invariant name through DbProviderFactories), or a plain builder.
  /// </summary>
  public class AdoDotNetConnectionProperties : DataConnectionProperties
  {
    private readonly DbConnectionStringBuilder connectionStringBuilder;
    private readonly string providerInvariantName;

    public AdoDotNetConnectionProperties()
    {
      connectionStringBuilder = new DbConnectionStringBuilder();
    }

    public AdoDotNetConnectionProperties(string providerInvariantName)
    {
      this.providerInvariantName = providerInvariantName;
      connectionStringBuilder = DbProviderFactories.GetFactory(providerInvariantName).CreateConnectionStringBuilder()
        ?? new DbConnectionStringBuilder();
    }

    public AdoDotNetConnectionProperties(string providerInvariantName, string connectionString)
      : this(providerInvariantName)
    {
      Parse(connectionString);
    }

    public DbConnectionStringBuilder ConnectionStringBuilder
    {
      get { return connectionStringBuilder; }
    }

    public string ProviderInvariantName
    {
      get { return providerInvariantName; }
    }

    /// <summary>
    /// A key the builder does not hold reads as null.
    /// </summary>
    public override object this[string propertyName]
    {
      get
      {
        object value;
        return connectionStringBuilder.TryGetValue(propertyName, out value) ? value : null;
      }
      set
      {
        if (value == null)
          connectionStringBuilder.Remove(propertyName);
        else
          connectionStringBuilder[propertyName] = value;
      }
    }

    public override void Parse(string s)
    {
      connectionStringBuilder.ConnectionString = s ?? string.Empty;
    }

    public override string ToFullString()
    {
      return connectionStringBuilder.ConnectionString;
    }

    public override string ToString()
    {
      return connectionStringBuilder.ConnectionString;
    }
  }
}
