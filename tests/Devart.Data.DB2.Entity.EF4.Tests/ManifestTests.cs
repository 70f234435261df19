/*
 * Provider manifest tests: the manifest token from a server version, and the manifest of each server
 * kind (type mapping both ways, facets, store functions, the schema reader's store schema definition).
 */
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Linq;
using Devart.Data.DB2.Entity;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  [Collection(TestModel.Collection)]
  public class ManifestTests
  {
    [Fact]
    public void ProviderRegistrationAndTokenFromServer()
    {
      DbProviderFactory factory = DbProviderFactories.GetFactory("Devart.Data.DB2");
      Assert.Same(DB2EntityProviderServices.Instance, ((System.IServiceProvider)factory).GetService(typeof(DbProviderServices)));
      using (DB2Connection connection = new DB2Connection(TestModel.ConnectionString))
      {
        TestModel.OpenBehindLicence(connection);
        DbProviderServices services = DbProviderServices.GetProviderServices(connection);
        string token = services.GetProviderManifestToken(connection);
        Assert.StartsWith("DB2 for LUW, ", token);
        Assert.Equal("DB2 for LUW", ((DB2ProviderServices)services.GetProviderManifest(token)).GetServerVersion().ProductName);
      }
    }

    [Theory]
    [InlineData("DB2 for LUW, 9.7", "DB2 for LUW")]
    [InlineData("DB2 for iSeries, 7.1", "DB2 for iSeries")]
    [InlineData("DB2 for z/OS, 10.0", "DB2 for z/OS")]
    public void ManifestPerServerKind(string token, string product)
    {
      Db2VersionInfo version = DB2Provider.Instance.GetVersionFromToken(token);
      Assert.Equal(product, version.ProductName);
      Assert.Equal(token, version.DisplayName);

      DB2ProviderServices manifest = new DB2ProviderServices(version);
      TypeUsage edmString = TypeUsage.CreateStringTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String), true, false, 100);
      TypeUsage store = manifest.GetStoreType(edmString);
      // The test configuration sets UseNonUnicodeStrings, so a Unicode model string still maps to varchar.
      Assert.Equal("varchar", store.EdmType.Name);
      Assert.Equal(100, (int)store.Facets["MaxLength"].Value);
      Assert.Equal(PrimitiveTypeKind.String, ((PrimitiveType)manifest.GetEdmType(store).EdmType).PrimitiveTypeKind);
      Assert.Contains(manifest.GetStoreFunctions(), f => f.Name == "DAYOFWEEK");
      // The schema reader's store schema definition of the edition.
      Assert.Single(new StoreItemCollection(new[] { manifest.GetInformation("StoreSchemaDefinition") }).GetItems<EntityContainer>());
    }

    [Fact]
    public void UnknownTokenAndUnsupportedTypesFail()
    {
      Assert.Throws<System.InvalidOperationException>(() => DB2Provider.Instance.GetVersionFromToken("Oracle, 11.2"));
      // DateTimeOffset needs a server with timestamp with time zone (z/OS 10 and later).
      DB2ProviderServices luw = new DB2ProviderServices(DB2Provider.Instance.GetVersionFromToken("DB2 for LUW, 9.7"));
      TypeUsage offset = TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.DateTimeOffset));
      Assert.Throws<System.NotSupportedException>(() => luw.GetStoreType(offset));
    }
  }
}
