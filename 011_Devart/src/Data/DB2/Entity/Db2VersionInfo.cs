/*
 * Abstract description of a DB2 server version. Subclasses report the dialect, name and size
 * limits and feature flags, and supply VersionName, from which the base class builds the provider
 * name.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// Describes a server version and its capabilities.
  /// </summary>
  internal abstract class Db2VersionInfo : ProviderVersionBase
  {
    public abstract ColumnSizeKind Dialect { get; }

    /// <summary>
    /// Gets the version name.
    /// </summary>
    public abstract string VersionName { get; }

    public abstract bool SupportsSequences { get; }

    public abstract bool SupportsIdentity { get; }

    public abstract bool SupportsBoolean { get; }

    public abstract bool SupportsLimit { get; }

    public abstract bool SupportsOffset { get; }

    public abstract bool SupportsCase { get; }

    public abstract int MaxIdentifierLength { get; }

    public abstract int MaxTableNameLength { get; }

    public abstract int MaxColumnNameLength { get; }

    public abstract bool SupportsCast { get; }

    public abstract int MaxParameterCount { get; }

    protected Db2VersionInfo(Version version) :
      base(version)
    {
    }

    protected override string BuildVersionString(Version version)
    {
      // Only a major of exactly 999 drops the version. Version 11.5 gives VersionName followed by
      // ", 11.5", and a major above 999 still gets its suffix.
      if (version.Major == ProviderVersionBase.UnversionedMajor)
        return VersionName;
      else
        return VersionName + ", " + version.ToString();
    }

    protected override string GetUnversionedName()
    {
      return VersionName;
    }
  }
}
