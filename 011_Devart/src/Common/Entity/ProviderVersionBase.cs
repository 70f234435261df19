/*
 * Keeps a server version and builds the provider name from it once, on the first read of
 * ProviderName, which then caches it. Building calls ApplyVersion first, then the global options
 * choose between the unversioned name and the version string.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class ProviderVersionBase
  {
    private string _manifest;
    private Version _version;
    /// <summary>
    /// Majors at or above this count as unversioned: for version 999.0, VersionText is empty.
    /// </summary>
    internal const int UnversionedMajor = 999;

    protected ProviderVersionBase(Version version)
    {
      ArgumentValidator.ThrowIfNull(version, "version");

      Version = version;
    }

    private string BuildProviderName(Version version)
    {
      ApplyVersion(version);

      // Options are read only when the name is first built, so changing UseLegacyNames later
      // leaves a cached name as it was.
      if (ProviderRegistry.GetProviderOptions().UseLegacyNames) {
        return GetUnversionedName();
      }
      else {
        return BuildVersionString(version);
      }
    }

    public Version Version
    {
      get { return _version; }
      private set { _version = value; }
    }

    public string ProviderName
    {
      get
      {
        // init provider name lazily
        if (_manifest == null)
          _manifest = BuildProviderName(Version);

        return _manifest;
      }
    }

    public string VersionText
    {
      get
      {
        if (Version.Major >= UnversionedMajor)
          return string.Empty;

        return Version.ToString();
      }
    }

    protected abstract void ApplyVersion(Version version);

    protected abstract string BuildVersionString(Version version);

    protected abstract string GetUnversionedName();

    protected static NotSupportedException CreateNotSupportedException(string ver)
    {
      return new NotSupportedException("ADO.NET Entity Framework is supported for " + ver + ".");
    }
  }
}
