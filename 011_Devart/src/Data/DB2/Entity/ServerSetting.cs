/*
 * DB2 provider setting that stores one server name string, null until SetServerName is called.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class ServerSetting : ProviderSettingBase
  {
    private string serverName;

    public ServerSetting()
    {
    }

    public string GetServerName()
    {
      return this.serverName;
    }

    public void SetServerName(string value)
    {
      this.serverName = value;
    }
  }
}
