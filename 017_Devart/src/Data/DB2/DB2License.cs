/*
 * The provider's entry to the shared licence checker for the design-time code. It only hands out
 * the checker; the check itself stays with ConnectionLicenseProvider when a connection opens.
 */
using Devart.Common;

namespace Devart.Data.DB2
{
  internal static class DB2License
  {
    /// <summary>
    /// The shared licence checker, made on the first call.
    /// </summary>
    internal static LicenseChecker GetInstance()
    {
      return LicenseChecker.GetInstance();
    }

    internal static LicenseChecker GetLicense()
    {
      return GetInstance();
    }
  }
}
