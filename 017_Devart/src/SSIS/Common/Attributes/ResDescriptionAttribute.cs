/*
 * Description attribute of the connection manager properties: the key names a text of the
 * descriptions table below; an unknown key is shown as it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.SSIS.Common.Attributes
{
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class ResDescriptionAttribute : DescriptionAttribute
  {
    private static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>(StringComparer.Ordinal)
    {
      { "DbConnection_User", "The user name used to connect to the server." },
      { "DbConnection_Password", "The password of the user." },
      { "DbConnectionString_PersistSecurityInfo", "Whether the password stays in the connection string once the connection is open." },
      { "DB2Connection_Server", "The name or address of the server, optionally with the port." },
      { "DB2Connection_Database", "The name of the database." },
    };

    public ResDescriptionAttribute(string key) : base(key)
    {
    }

    public override string Description
    {
      get
      {
        string text;
        return descriptions.TryGetValue(base.Description, out text) ? text : base.Description;
      }
    }
  }
}
