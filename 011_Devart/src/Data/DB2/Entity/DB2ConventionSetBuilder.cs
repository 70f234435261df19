/*
 * Adds a maximum identifier length for DB2 to the shared convention set when the provider registry
 * asks for all long names to be truncated. The limit comes from a DB2SqlProvider built over the
 * detected server version.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;

namespace Devart.Data.DB2.Entity
{
  public class DB2ConventionSetBuilder : EntityConventionSetBuilder
  {
    public DB2ConventionSetBuilder(RelationalConventionSetBuilderDependencies dependencies)
      : base(dependencies)
    {
    }

    protected override void Process(ConventionSet conventionSet)
    {
      base.Process(conventionSet);
      if (ProviderRegistry.GetValueConverters().GetTruncateAllLongNames())
      {
        DB2SqlProvider provider = new DB2SqlProvider(this.Storage);
        this.AddMaxIdentifierLengthConvention(conventionSet, provider.GetMaxIdentifierLength());
      }
    }

    /// <summary>
    /// Hides the base property with a narrower type; the cast throws unless the stored version is a
    /// Db2VersionInfo.
    /// </summary>
    internal new Db2VersionInfo Storage
    {
      get
      {
        return (Db2VersionInfo) base.Storage;
      }
    }
  }
}
