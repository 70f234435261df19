/*
 * DB2 layer of VersionInfo. Edition subclasses report the server type, product name, feature flags
 * and size limits, while this class builds the display strings from ProductName.
 */
using System;

using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal abstract class Db2VersionInfo : VersionInfo
  {
    public abstract Db2TargetKind ServerType { get; }

    public abstract string ProductName { get; }

    public abstract bool HasSchemas { get; }

    public abstract bool HasSequences { get; }

    public abstract bool HasIdentity { get; }

    public abstract bool HasTempTables { get; }

    public abstract bool HasMerge { get; }

    public abstract bool HasLocks { get; }

    public abstract int MaxSqlLength { get; }

    // An edition that gives only GetMaxGraphicLength uses it for the literal and varying binary
    // limits it does not override.
    public virtual int MaxLiteralLength { get { return GetMaxGraphicLength(); } }

    /// <summary>
    /// Unless overridden, MaxLiteralLength, MaxBatchSize and GetMaxGraphicLength all end up equal
    /// to MaxSqlLength.
    /// </summary>
    public virtual int MaxBatchSize { get { return GetMaxGraphicLength(); } }

    public virtual int GetMaxGraphicLength() { return MaxSqlLength; }

    public abstract bool IsCaseSensitive { get; }

    public abstract int DefaultTimeout { get; }

    protected Db2VersionInfo(Version version)
      : base(version)
    {
    }

    protected override string FormatVersion(Version version)
    {
      // A major of exactly 999 shows only the product name; version 11.5 gives ProductName
      // followed by ", 11.5".
      if (version.Major == UnknownMajorVersion)
        return ProductName;
      return ProductName + ", " + version.ToString();
    }

    protected override string GetShortName()
    {
      return ProductName;
    }
  }
}
