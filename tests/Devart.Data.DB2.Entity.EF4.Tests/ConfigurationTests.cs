/*
 * Configuration from the app.config section Devart.Data.DB2.Entity and from
 * DB2EntityProviderConfig.Instance.
 */
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  [Collection(TestModel.Collection)]
  public class ConfigurationTests
  {
    [Fact]
    public void SectionAndInstanceShareOptions()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      Assert.True(config.CodeFirstOptions.UseNonUnicodeStrings);
      Assert.Equal(NumericIdentityBehavior.GeneratedByDefaultAsIdentity, config.DatabaseScript.Column.NumericIdentityBehavior);

      config.DmlOptions.BatchUpdates.Enabled = false;
      Assert.False(config.DmlOptions.BatchUpdates.Enabled);
      config.DmlOptions.BatchUpdates.Enabled = true;
    }
  }
}
