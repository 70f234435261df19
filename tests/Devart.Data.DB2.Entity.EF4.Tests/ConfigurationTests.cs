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
      // Attributes an element leaves out keep their defaults.
      Assert.False(config.DatabaseScript.ForeignKey.IndexCreation);
      Assert.True(config.DatabaseScript.ForeignKey.Enabled);
      Assert.Equal(10, config.DmlOptions.BatchUpdates.BatchSize);
      Assert.True(config.DmlOptions.BatchUpdates.Enabled);
      Assert.True(config.DmlOptions.BatchUpdates.ConcurrencyCheck);
      Assert.True(config.CodeFirstOptions.TruncateLongDefaultNames);

      config.DmlOptions.BatchUpdates.Enabled = false;
      Assert.False(config.DmlOptions.BatchUpdates.Enabled);
      config.DmlOptions.BatchUpdates.Enabled = true;
    }
  }
}
