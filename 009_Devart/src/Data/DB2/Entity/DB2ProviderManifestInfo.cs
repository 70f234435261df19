/*
 * Stores a DB2 provider manifest token string, null until SetManifestToken assigns one.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ProviderManifestInfo : ProviderManifestBase
  {
    public DB2ProviderManifestInfo() { }

    #region Properties

    string _manifestToken;

    public string GetManifestToken() {
      return _manifestToken;
    }

    public void SetManifestToken(string value) {
      _manifestToken = value;
    }

    #endregion
  }
}
