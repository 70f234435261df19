/*
 * Configuration from the app.config section Devart.Data.DB2.Entity and from
 * DB2EntityProviderConfig.Instance.
 */
using System.Configuration;
using System.IO;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  /// <summary>
  /// The tests share TestModel's collection so they run one after another; the options live on a
  /// single shared Instance that these tests change.
  /// </summary>
  [Collection(TestModel.Collection)]
  public class ConfigurationTests
  {
    [Fact]
    public void SectionAndInstanceShareOptions()
    {
      // The values asserted below come from the test host's configuration section, with defaults
      // for whatever it leaves out.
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

      // The option is set back to true after the check so that other tests still see batch updates
      // enabled.
      config.DmlOptions.BatchUpdates.Enabled = false;
      Assert.False(config.DmlOptions.BatchUpdates.Enabled);
      config.DmlOptions.BatchUpdates.Enabled = true;
    }

    /// <summary>
    /// A Table element after the Schema element, in the order that the section declares, leaves
    /// the Schema's DeleteDatabaseBehaviour as it is and sets its tablespace.
    /// </summary>
    [Fact]
    public void TableElementKeepsTheSchemasDeleteDatabaseBehaviour()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      string file = Path.GetTempFileName();
      File.WriteAllText(file, "<configuration><configSections><section name=\"Devart.Data.DB2.Entity\" type=\"Devart.Data.DB2.Entity.Configuration.DB2EntityProviderConfigurationSection, Devart.Data.DB2.Entity.EF4\" /></configSections>" +
        "<Devart.Data.DB2.Entity><DatabaseScript><Schema DeleteDatabaseBehaviour=\"AllSchemaObjects\" /><Table TableTablespace=\"TS_PARTS\" /></DatabaseScript></Devart.Data.DB2.Entity></configuration>");
      try
      {
        // The returned section is not used; loading it is what updates the shared Instance that
        // the assertions read.
        ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None).GetSection("Devart.Data.DB2.Entity");
        Assert.Equal(DeleteDatabaseBehaviour.AllSchemaObjects, config.DatabaseScript.Schema.DeleteDatabaseBehaviour);
        Assert.Equal("TS_PARTS", config.DatabaseScript.Table.TableTablespace);
      }
      finally
      {
        // Both values are reset in the finally so that this file's settings do not stay on the
        // shared Instance for later tests.
        config.DatabaseScript.Schema.DeleteDatabaseBehaviour = DeleteDatabaseBehaviour.ModelObjectsOnly;
        config.DatabaseScript.Table.TableTablespace = string.Empty;
        File.Delete(file);
      }
    }
  }
}
