using System.Configuration;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class SettingsTests
  {
    /// <summary>
    /// DB2EntityProviderConfig.Instance is one object whose code-first switches are the provider's
    /// naming settings; the application's configuration section loads into it.
    /// </summary>
    [Fact]
    public void ProviderConfigInstanceDrivesTheNamingSettings()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      Assert.Same(config, DB2EntityProviderConfig.Instance);
      Assert.True(config.CodeFirstOptions.TruncateLongDefaultNames);
      Assert.True(ProviderRegistry.GetValueConverters().d());
      try
      {
        config.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = true;
        Assert.True(ProviderRegistry.GetValueConverters().b());
      }
      finally
      {
        config.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = false;
      }
      Assert.NotNull(ConfigurationManager.GetSection("Devart.Data.DB2.Entity"));
      Assert.True(config.CodeFirstOptions.UseNonUnicodeStrings);
    }
  }
}
