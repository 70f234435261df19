/*
 * Describes DB2 for iSeries as a version profile with the Medium column-size dialect. Its
 * capability flags and size limits are fixed and do not depend on the version number. The only
 * version rule is that ApplyVersion rejects anything older than 5.3.
 */
namespace Devart.Data.DB2.Entity
{
  using global::Devart.Common.Entity;

  internal class Db2ISeriesVersionManifest : Db2VersionInfo
  {
    public const string ISeriesServerName = "DB2 for iSeries";

    public Db2ISeriesVersionManifest(System.Version version) : base(version)
    {
    }

    public override ColumnSizeKind Dialect
    {
      get { return ColumnSizeKind.Medium; }
    }

    public override string VersionName
    {
      get { return ISeriesServerName; }
    }

    protected override void ApplyVersion(System.Version version)
    {
      // Because && binds tighter than ||, this rejects any major below 5 and, within major 5, any
      // minor below 3. For example, 5.2 throws while 5.3 and 6.1 pass.
      if (version.Major < 5 || version.Major == 5 && version.Minor < 3)
        throw ProviderVersionBase.CreateNotSupportedException($"{ISeriesServerName} version V5R3 or higher");
    }

    public override bool SupportsSequences
    {
      get { return true; }
    }

    public override bool SupportsIdentity
    {
      get { return true; }
    }

    public override bool SupportsBoolean
    {
      get { return true; }
    }

    public override bool SupportsLimit
    {
      get { return true; }
    }

    public override bool SupportsOffset
    {
      get { return false; }
    }

    public override bool SupportsCase
    {
      get { return false; }
    }

    public override int MaxIdentifierLength
    {
      get { return 32740; }
    }

    public override int MaxTableNameLength
    {
      get { return 32740; }
    }

    public override int MaxColumnNameLength
    {
      get { return 32740; }
    }

    public override bool SupportsCast
    {
      get { return false; }
    }

    public override int MaxParameterCount
    {
      get { return 128; }
    }
  }
}
