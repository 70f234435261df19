/*
 * Describes what a DB2 for LUW server supports, through fixed answers and through tests on its
 * version. Version 8 and above is accepted, and some features switch on from 9, 9.5 or 9.7.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2LuwServer : Db2VersionInfo
  {
    public DB2LuwServer(Version version)
      : base(version)
    {
    }

    public override ColumnSizeKind Dialect
    {
      get
      {
        return ColumnSizeKind.Small;
      }
    }

    public override string VersionName
    {
      get
      {
        return "DB2 for LUW";
      }
    }

    protected override void ApplyVersion(Version version)
    {
      // Rejects any major version below 8. For example, 7.2 throws while 8.0 is accepted.
      if (version.Major < 8)
        throw ProviderVersionBase.CreateNotSupportedException("DB2 for LUW version 8.0 or higher");
    }

    public override bool SupportsSequences
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsIdentity
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsBoolean
    {
      get
      {
        return this.Version.Major >= 9;
      }
    }

    public override bool SupportsLimit
    {
      get
      {
        // Example: 8.x and 9.1 give false, 9.5 and 9.7 give true, and any major version of 10 or
        // more gives true.
        if (this.Version.Major <= 9)
          return this.Version.Major == 9 && this.Version.Minor >= 5;
        return true;
      }
    }

    public override bool SupportsOffset
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsCase
    {
      get
      {
        return this.Version.Major >= 9;
      }
    }

    public override int MaxIdentifierLength
    {
      get
      {
        return 32672;
      }
    }

    public override int MaxTableNameLength
    {
      get
      {
        return 32700;
      }
    }

    public override int MaxColumnNameLength
    {
      get
      {
        return 32672;
      }
    }

    public override bool SupportsCast
    {
      get
      {
        // Follows the same pattern as SupportsLimit with a 9.7 threshold: 9.5 gives false, while
        // 9.7 and 10.1 give true.
        if (this.Version.Major <= 9)
          return this.Version.Major == 9 && this.Version.Minor >= 7;
        return true;
      }
    }

    public override int MaxParameterCount
    {
      get
      {
        return 128;
      }
    }

    public const string LuwName = "DB2 for LUW";
  }
}
