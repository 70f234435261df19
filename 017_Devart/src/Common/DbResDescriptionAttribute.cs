/*
 * Description attribute of the data adapter and command builder components, plus the message
 * tables that the command side reads by key: MsgTools for builder messages and the statement
 * message table d. Keys map to plain English text; an unknown key is returned as it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Common.Devart.Data.DB2188717
{
  /// <summary>
  /// Description attribute resolved through the shared description table.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class DbResDescriptionAttribute : DescriptionAttribute
  {
    private bool resolved;

    public DbResDescriptionAttribute(string description) : base(description)
    {
    }

    public override string Description
    {
      get
      {
        if (!resolved)
        {
          DescriptionValue = LocalizedDescriptionAttribute.GetText(base.Description);
          resolved = true;
        }
        return base.Description;
      }
    }
  }

  /// <summary>
  /// Messages of the command builder.
  /// </summary>
  internal static class MsgTools
  {
    private static readonly Dictionary<string, string> messages = new Dictionary<string, string>(StringComparer.Ordinal)
    {
      { "IdentifierIsNotQuoted", "The identifier is not quoted." },
    };

    public static string GetResString(string key)
    {
      string text;
      return messages.TryGetValue(key, out text) ? text : key;
    }
  }

  /// <summary>
  /// Messages of the statement wrapper.
  /// </summary>
  internal static class StatementMessages
  {
    private static readonly Dictionary<string, string> messages = new Dictionary<string, string>(StringComparer.Ordinal)
    {
      { "StmtAlreadyPrepared", "The statement is already prepared." },
      { "StmtAlreadyUnprepared", "The statement is not prepared." },
    };

    public static string GetString(string key)
    {
      string text;
      return messages.TryGetValue(key, out text) ? text : key;
    }
  }
}

namespace Devart.Common.Devart.Data.Localization
{
  /// <summary>
  /// Error messages of the command; arguments are formatted into the text with the invariant
  /// culture.
  /// </summary>
  internal static class Errors
  {
    private static readonly Dictionary<string, string> messages = new Dictionary<string, string>(StringComparer.Ordinal)
    {
      { "DB2Command_StartRecordPositive", "The start record must be zero or positive." },
      { "ConnectionNotInit", "The connection property has not been initialized." },
      { "ConnNotOpen", "The connection is not open." },
      { "ParamHolderNotSupported", "The parameter placeholder '{0}' is not supported." },
      { "CommandTextNotInit", "The command text has not been initialized." },
      { "NoCurrentRow", "Invalid attempt to read when no data is present." },
      { "ReaderClosed", "Invalid attempt to call {0} when the reader is closed." },
      { "ParameterNotFound", "The parameter '{0}' is not contained in the collection." },
      { "InvalidParameterType", "The collection accepts only {0} objects." },
      { "AsyncResultInvalid", "The IAsyncResult was not returned by this command." },
    };

    public static string GetError(string key, params object[] args)
    {
      string text;
      if (!messages.TryGetValue(key, out text))
        text = key;
      if (args != null && args.Length > 0)
        return string.Format(CultureInfo.InvariantCulture, text, args);
      return text;
    }
  }
}
