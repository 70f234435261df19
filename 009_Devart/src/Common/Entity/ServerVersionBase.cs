/*
 * Wraps a server's System.Version and derives display strings from it, leaving version checking
 * and formatting to derived classes through CheckVersion, FormatVersionString and
 * GetShortVersionString.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class ServerVersionBase
  {
    private string versionString;
    private Version versionValue;

    protected abstract void CheckVersion(Version version);

    protected abstract string FormatVersionString(Version version);

    protected ServerVersionBase(Version version)
    {
      ArgumentValidator.a(version, "version");
      SetVersion(version);
    }

    private string CreateVersionString(Version version)
    {
      CheckVersion(version);
      return ProviderServices.Features().b() ? GetShortVersionString() : FormatVersionString(version);
    }

    public Version Version() => versionValue;

    private void SetVersion(Version version) => versionValue = version;

    /// <summary>
    /// Builds the string on the first call and caches it, so CheckVersion runs only while the cache
    /// is empty; a null result would be rebuilt on the next call.
    /// </summary>
    public string GetVersionString()
    {
      if (versionString == null)
        versionString = CreateVersionString(Version());
      return versionString;
    }

    /// <summary>
    /// A major below 999 returns the full version, so 10.5 gives "10.5"; a major of 999 or more
    /// yields an empty string.
    /// </summary>
    public string GetVersionNumber() => Version().Major < 999 ? Version().ToString() : string.Empty;

    protected static NotSupportedException CreateNotSupportedException(string target) => new NotSupportedException($"ADO.NET Entity Framework is supported for {target}.");

    protected abstract string GetShortVersionString();

    internal const int MaxVersionMajor = 999;
  }
}
