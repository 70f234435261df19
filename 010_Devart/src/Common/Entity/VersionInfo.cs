/*
 * Base for database version descriptions. It keeps a non-null Version and derives display strings
 * from it, leaving product-specific formatting to three abstract hooks in subclasses.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class VersionInfo
  {
    internal const int UnknownMajorVersion = 999;

    private string displayName;
    private Version version;

    protected VersionInfo(Version version)
    {
      ArgumentGuard.ThrowIfNull((object)version, "version");
      Version = version;
    }

    protected abstract void ApplyVersion(Version version);

    protected abstract string FormatVersion(Version version);

    protected abstract string GetShortName();

    /// <summary>
    /// ApplyVersion always runs before either name hook, and only on the first read of DisplayName,
    /// not in the constructor. The UseShortName setting then chooses GetShortName over
    /// FormatVersion.
    /// </summary>
    private string BuildDisplayName(Version version)
    {
      ApplyVersion(version);
      if (EntityProviderConfig.Instance.UseShortName)
        return GetShortName();
      return FormatVersion(version);
    }

    public Version Version
    {
      get { return version; }
      private set { version = value; }
    }

    public string DisplayName
    {
      get
      {
        // The result is cached after the first build; a null result would be rebuilt on the next
        // read.
        if (displayName == null)
          displayName = BuildDisplayName(Version);
        return displayName;
      }
    }

    public string VersionText
    {
      get
      {
        // A major of 999 or above yields an empty string; Version 11.5 yields "11.5".
        if (Version.Major < UnknownMajorVersion)
          return Version.ToString();
        return string.Empty;
      }
    }

    protected static NotSupportedException CreateNotSupportedException(string supportedVersions)
    {
      return new NotSupportedException("ADO.NET Entity Framework is supported for " + supportedVersions + ".");
    }
  }
}
