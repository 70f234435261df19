/*
 * Sets DB2 capabilities on top of the base defaults: identifiers are quoted, functions are
 * allowed, ORDER BY aliases are disallowed, and the eight integer limits are chosen from the
 * server kind and version. The constructor applies the flags and then ConfigureNameLengths, which
 * assigns all eight limits in every accepted branch, so none keeps the base -1; any other kind
 * throws InvalidOperationException and the manifest is not built.
 */
using System;

namespace Devart.Data.DB2.Entity
{
  internal class Db2ProviderManifest : Common.Entity.ProviderCapabilities
  {
    public Db2ProviderManifest(Db2ServerVersion serverVersion)
    {
      this.QuoteIdentifiers = true;
      AllowTableAlias = true;
      this.AllowFunctions = true;
      this.AllowAliasInOrderBy = false;
      ConfigureNameLengths(serverVersion);
    }

    private void ConfigureNameLengths(Db2ServerVersion serverVersion)
    {
      if (serverVersion.GetServerType() == Db2IdentityKind.a)
      {
        // Version 9.5 or any 10+ takes the uniform branch, with every limit 128 except an
        // index-name limit of 18; 9.1 falls through with decimal scale 128, and 8.x with 18.
        if (serverVersion.Version().Major >= 10 || (serverVersion.Version().Major == 9 && serverVersion.Version().Minor >= 5))
        {
          this.SetAllNameLengths(128);
          MaxIndexNameLength = 18;
          return;
        }
        if (serverVersion.Version().Major >= 9)
          MaxDecimalScale = 128;
        else
          MaxDecimalScale = 18;
        this.MaxTableNameLength = 30;
        this.MaxBinaryLength = 128;
        this.MaxNameLength = 30;
        MaxDecimalPrecision = 18;
        this.MaxConstraintNameLength = 128;
        MaxCorrelationNameLength = 18;
        MaxIndexNameLength = 18;
        return;
      }
      if (serverVersion.GetServerType() == Db2IdentityKind.b)
      {
        // Versions 5.4 and 6.0 get name length 128 while 5.3 gets 30; the table-name limit rises
        // from 10 to 128 at major 7.
        if (serverVersion.Version().Major > 5 || (serverVersion.Version().Major == 5 && serverVersion.Version().Minor >= 4))
          MaxNameLength = 128;
        else
          MaxNameLength = 30;
        if (serverVersion.Version().Major >= 7)
          this.MaxTableNameLength = 128;
        else
          this.MaxTableNameLength = 10;
        this.MaxBinaryLength = 128;
        MaxDecimalPrecision = 128;
        MaxDecimalScale = 128;
        this.MaxConstraintNameLength = 128;
        MaxCorrelationNameLength = 128;
        MaxIndexNameLength = int.MaxValue;
        return;
      }
      if (serverVersion.GetServerType() == Db2IdentityKind.c)
      {
        // Major 8 and later gets mostly 128 with a name length of 30, older versions get smaller
        // limits, and the index-name limit is 8 for both.
        if (serverVersion.Version().Major >= 8)
        {
          this.MaxTableNameLength = 128;
          this.MaxBinaryLength = 128;
          this.MaxNameLength = 30;
          MaxDecimalPrecision = 128;
          MaxDecimalScale = 128;
          this.MaxConstraintNameLength = 128;
          MaxCorrelationNameLength = 128;
        }
        else
        {
          this.MaxTableNameLength = 8;
          this.MaxBinaryLength = 18;
          this.MaxNameLength = 18;
          MaxDecimalPrecision = 8;
          MaxDecimalScale = 18;
          this.MaxConstraintNameLength = int.MaxValue;
          MaxCorrelationNameLength = 8;
        }
        MaxIndexNameLength = 8;
        return;
      }
      throw new InvalidOperationException("Unexpected ServerType.");
    }
  }
}
