/*
 * Extends the base version wrapper with abstract queries that a DB2 server variant must answer:
 * its kind, display name, option switches and integer limits. GetServerType decides which limit
 * branch Db2ProviderManifest takes.
 */
using System;

namespace Devart.Data.DB2.Entity
{
  internal abstract class Db2ServerVersion : Common.Entity.ServerVersionBase
  {
    public abstract Db2IdentityKind GetServerType();

    public abstract string GetServerName();

    public abstract bool SupportsOption1();

    public abstract bool SupportsOption2();

    public abstract bool SupportsOption3();

    public abstract bool SupportsOption4();

    public abstract bool SupportsOption5();

    public abstract bool SupportsOption6();

    public abstract int Limit1();

    public abstract int Limit2();

    public abstract int Limit3();

    public abstract bool SupportsOption7();

    public abstract int Limit4();

    protected Db2ServerVersion(Version version) : base(version) { }

    /// <summary>
    /// A major of 999 shows only the server name; otherwise the name, a comma and the version, so a
    /// name with version 10.5 gives "name, 10.5".
    /// </summary>
    protected override string FormatVersionString(Version version)
      => version.Major == 999 ? GetServerName() : GetServerName() + ", " + version;

    protected override string GetShortVersionString()
      => GetServerName();
  }
}
