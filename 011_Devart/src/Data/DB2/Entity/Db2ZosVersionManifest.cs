/*
 * Describes DB2 for z/OS as a version profile with the Large column-size dialect. ApplyVersion
 * rejects major versions below 7. Several features are gated by major version: sequences,
 * identity, limit and CASE need 9 or higher, and offset needs 10 or higher. The parameter limit is
 * 18 before version 8 and 128 from version 8 on.
 */
using System;

namespace Devart.Data.DB2.Entity
{
  using global::Devart.Common.Entity;

  internal class Db2ZosVersionManifest : Db2VersionInfo
  {
    public const string ZosServerName = "DB2 for z/OS";

    public Db2ZosVersionManifest(Version version) : base(version)
    {
    }

    public override ColumnSizeKind Dialect
    {
      get { return ColumnSizeKind.Large; }
    }

    public override string VersionName
    {
      get { return ZosServerName; }
    }

    protected override void ApplyVersion(Version version)
    {
      if (version.Major < 7)
        throw ProviderVersionBase.CreateNotSupportedException($"{ZosServerName} version V7 or higher");
    }

    public override bool SupportsSequences
    {
      get { return Version.Major >= 9; }
    }

    public override bool SupportsIdentity
    {
      get { return Version.Major >= 9; }
    }

    public override bool SupportsBoolean
    {
      get { return true; }
    }

    public override bool SupportsLimit
    {
      get { return Version.Major >= 9; }
    }

    public override bool SupportsOffset
    {
      // Strictly greater than 9, so a 9.1 server supports limit but not offset, while 10.1
      // supports both.
      get { return Version.Major > 9; }
    }

    public override bool SupportsCase
    {
      get { return Version.Major >= 9; }
    }

    public override int MaxIdentifierLength
    {
      get { return 32704; }
    }

    public override int MaxTableNameLength
    {
      get { return 32704; }
    }

    public override int MaxColumnNameLength
    {
      get { return 32704; }
    }

    public override bool SupportsCast
    {
      get { return false; }
    }

    public override int MaxParameterCount
    {
      // For example, 7.1 allows 18 parameters and 8.1 allows 128.
      get { return Version.Major >= 8 ? 128 : 18; }
    }
  }
}
