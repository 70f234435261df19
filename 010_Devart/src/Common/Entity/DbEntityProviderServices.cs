using System.Data.Common;

namespace Devart.Common.Entity
{
    /// <summary>
    /// Represents a set of methods for creating instances of the providerr's implementation of the data source classes.
    /// </summary>
    public abstract class DbEntityProviderServices : DbProviderServices
    {
        /// <summary>
        /// Initializes new instance of the Ado.Net.DbEntityProviderServices
        /// </summary>
        protected DbEntityProviderServices()
        {
        }

        internal ProviderManifest GetManifest(string versionHint)
        {
            return (ProviderManifest)GetDbProviderManifest(versionHint);
        }

        internal ProviderManifest GetManifest(DbConnection connection)
        {
            return GetManifest(GetDbProviderManifestToken(connection));
        }
    }
}
