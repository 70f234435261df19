/*
 * Fills the shared capability model for DB2. The constructor sets four flags, SupportsUnicode to
 * the value it already had, and SetLimits then derives all eight length limits from the server
 * type and version in the given Db2VersionInfo. An unexpected server type throws, so construction
 * fails and no -1 limit survives.
 */
using System;

using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2ProviderCapabilities : ProviderCapabilities
  {
    public Db2ProviderCapabilities(Db2VersionInfo version)
    {
      SupportsSchemas = true;
      SupportsUnicode = true;
      SupportsMultipleResults = true;
      SupportsBatch = false;
      SetLimits(version);
    }

    private void SetLimits(Db2VersionInfo version)
    {
      if (version.ServerType == Db2TargetKind.Default)
      {
        // Version 9.5, or any major of 10 and up, gets 128 for every limit except schema names,
        // which get 18. Version 9.1 falls through with table names at 128, and 8.x with table
        // names at 18.
        if (version.Version.Major >= 10 || version.Version.Major == 9 && version.Version.Minor >= 5)
        {
          SetAllLimits(128);
          MaxSchemaLength = 18;
          return;
        }
        if (version.Version.Major >= 9)
          MaxTableNameLength = 128;
        else
          MaxTableNameLength = 18;
        MaxNameLength = 30;
        MaxIdentifierLength = 128;
        MaxCommentLength = 30;
        MaxColumnNameLength = 18;
        MaxParameterLength = 128;
        MaxKeyLength = 18;
        MaxSchemaLength = 18;
        return;
      }

      if (version.ServerType == Db2TargetKind.Identity)
      {
        // Versions 5.4 and later allow comments of 128, while 5.3 gets 30. Names reach 128 from
        // major 7 and are 10 before that.
        if (version.Version.Major > 5 || version.Version.Major == 5 && version.Version.Minor >= 4)
          MaxCommentLength = 128;
        else
          MaxCommentLength = 30;
        if (version.Version.Major >= 7)
          MaxNameLength = 128;
        else
          MaxNameLength = 10;
        MaxIdentifierLength = 128;
        MaxColumnNameLength = 128;
        MaxTableNameLength = 128;
        MaxParameterLength = 128;
        MaxKeyLength = 128;
        MaxSchemaLength = int.MaxValue;
        return;
      }

      if (version.ServerType == Db2TargetKind.Sequence)
      {
        // Major 8 and later get mostly 128 limits, while older versions get the short limits. Both
        // keep schema names at 8.
        if (version.Version.Major >= 8)
        {
          MaxNameLength = 128;
          MaxIdentifierLength = 128;
          MaxCommentLength = 30;
          MaxColumnNameLength = 128;
          MaxTableNameLength = 128;
          MaxParameterLength = 128;
          MaxKeyLength = 128;
        }
        else
        {
          MaxNameLength = 8;
          MaxIdentifierLength = 18;
          MaxCommentLength = 18;
          MaxColumnNameLength = 8;
          MaxTableNameLength = 18;
          MaxParameterLength = int.MaxValue;
          MaxKeyLength = 8;
        }
        MaxSchemaLength = 8;
        return;
      }

      throw new InvalidOperationException("Unexpected ServerType.");
    }
  }
}
