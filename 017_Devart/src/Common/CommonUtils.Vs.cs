/*
 * CommonUtils members used by the Visual Studio package: the leading parts of a version string.
 */
using System;

namespace Devart.Common
{
  partial class CommonUtils
  {
    /// <summary>
    /// The first count dot-separated parts, e.g. ("4.1.10.0", 2) gives "4.1"; a version with fewer
    /// parts is returned whole.
    /// </summary>
    public static string TruncateVersion(string version, int count)
    {
      string[] parts = version.Split('.');
      if (parts.Length <= count)
        return version;
      return string.Join(".", parts, 0, count);
    }
  }
}
