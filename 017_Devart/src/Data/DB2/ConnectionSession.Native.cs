/*
 * The other half of ConnectionSession: creation from a connection key, with the driver's
 * connection string built from the key's options, and the members statements and commands use to
 * reach the driver connection, the local transaction and the tracked statements.
 */
using System;
using System.Collections;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2
{
  internal partial class ConnectionSession : IProvider
  {
    internal ConnectionSession(ConnectionKey key)
      : this()
    {
      SetConnectionKey(key);
      nativeConnection.ConnectionString = GetNativeConnectionString((DB2ConnectionStringBuilder)key);
    }

    /// <summary>
    /// Only the options the driver itself understands are passed on. Pooling stays with the
    /// provider, so the driver's own pooling is off.
    /// </summary>
    private static string GetNativeConnectionString(DB2ConnectionStringBuilder options)
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      if (!string.IsNullOrEmpty(options.GetServer()))
        builder["Server"] = options.GetServer();
      if (!string.IsNullOrEmpty(options.GetDatabase()))
        builder["Database"] = options.GetDatabase();
      if (!string.IsNullOrEmpty(options.GetUserId()))
        builder["UID"] = options.GetUserId();
      if (!string.IsNullOrEmpty(options.GetPassword()))
        builder["PWD"] = options.GetPassword();
      builder["Connect Timeout"] = options.GetConnectTimeout();
      builder["Pooling"] = "false";
      return builder.ConnectionString;
    }

    internal IBM.Data.DB2.DB2Connection GetRealConnection()
    {
      return nativeConnection;
    }

    internal IBM.Data.DB2.DB2Connection MonoConnection
    {
      get { return nativeConnection; }
    }

    internal ArrayList ActiveCommands
    {
      get { return trackedObjects; }
    }

    /// <summary>
    /// The local transaction of a System.Transactions enlistment, or null.
    /// </summary>
    internal IBM.Data.DB2.DB2Transaction MonoTransaction
    {
      get { return activeTransaction; }
    }
  }
}
