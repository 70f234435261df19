/*
 * Messages of the connection classes, keyed by name. GetMessage returns the message for a key through
 * GetString, with any arguments formatted in; an unknown key returns the key itself.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Common
{
  internal partial class ErrorMessages
  {
    /// <summary>
    /// GetString finds these keys by searching every static dictionary of ErrorMessages, and the
    /// default comparer makes keys case-sensitive. Texts with {0} are meant for the formatting
    /// overload of GetMessage.
    /// </summary>
    private static readonly Dictionary<string, string> connectionMessages = new Dictionary<string, string>
    {
      { "ConnectionNotInit", "Connection is not initialized." },
      { "ConnMustOpen", "Connection must be opened." },
      { "ConnNotOpen", "Connection is not opened." },
      { "ConnectionAlreadyOpen", "Connection is already opened." },
      { "ConnectionStringNotInit", "The ConnectionString property has not been initialized." },
      { "ConnectionStringChangeOpen", "The connection string cannot be changed while the connection is open." },
      { "ConnectionAlreadyEnlisted", "Connection is already enlisted in another transaction." },
      { "InternalConnectionWithoutProxy", "Internal connection is not attached to a connection object." },
      { "InvalidConnectionOptionValue", "Invalid value of the connection string option '{0}'." },
      { "InvalidMinMaxPoolSizeValues", "Max Pool Size must not be less than Min Pool Size." },
      { "InvalidConnectionString", "Invalid connection string." },
      { "UnknownConnectionOption", "Unknown connection string parameter '{0}'." },
      { "PoolTimeout", "Timeout expired. The timeout period elapsed prior to obtaining a connection from the pool. All pooled connections were in use and max pool size was reached." },
      { "DB2Transaction_AlreadyUsed", "This transaction has completed; it is no longer usable." },
    };

    /// <summary>
    /// Returns the text unformatted, so a {0} placeholder stays as it is; an unknown key comes back
    /// as the key itself.
    /// </summary>
    internal static string GetMessage(string key)
    {
      return GetString(key);
    }

    /// <summary>
    /// Formats with the current culture. Passing "Pooling" for "InvalidConnectionOptionValue" gives
    /// "Invalid value of the connection string option 'Pooling'."; a {0} text given no arguments
    /// makes string.Format throw FormatException.
    /// </summary>
    internal static string GetMessage(string key, params object[] args)
    {
      return string.Format(CultureInfo.CurrentCulture, GetMessage(key), args);
    }
  }
}
