/*
 * Messages of the self-filling tables, the bulk loader and the metadata provider, and the lookup
 * by key. GetString searches every static Dictionary<string, string> field that a partial part of
 * ErrorMessages declares, so each part can add its own keys; an unknown key comes back as is.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Devart.Common
{
  partial class ErrorMessages
  {
    private static readonly Dictionary<string, string> DataMessages = new Dictionary<string, string>
    {
      { "DbDataTable_NotFillable", "SelectCommand with command text and a connection must be set to fill the table." },
      { "DbDataTable_NoConnection", "Connection property has not been initialized." },
      { "DbLoader_TwoColunmsExist", "More than one column named '{0}' exists." },
      { "DbLoader_ColumnNotFound", "Column '{0}' does not exist in the loader columns." },
      { "DbLoader_NotOpened", "The loader is not open." },
      { "DbLoader_NoConnection", "Connection property has not been initialized." },
      { "DbLoader_ConnectionNotOpened", "Connection must be opened." },
      { "DbLoader_CanNotChangeWhileLoading", "The connection or table of a loader cannot change while it is loading." },
      { "DB2Loader_BufferSizeNotSupported", "BufferSize is not supported." },
      { "DB2Loader_CanNotChangeLoaderProperyOpened", "The property cannot change while the loader is open." },
      { "Schema_UndefinedCollection", "The requested collection ({0}) is not defined." },
      { "ConvertFailed", "A value of type {0} cannot be converted to {1}." },
      { "Schema_TooManyRestrictions", "More restrictions were given than the collection {0} takes ({1})." },
    };

    private static List<Dictionary<string, string>> messageTables;

    public static string GetString(string key)
    {
      if (messageTables == null)
      {
        List<Dictionary<string, string>> tables = new List<Dictionary<string, string>>();
        foreach (FieldInfo field in typeof(ErrorMessages).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
        {
          Dictionary<string, string> table = field.GetValue(null) as Dictionary<string, string>;
          if (table != null)
            tables.Add(table);
        }
        messageTables = tables;
      }
      string message;
      foreach (Dictionary<string, string> table in messageTables)
      {
        if (table.TryGetValue(key, out message))
          return message;
      }
      return key;
    }
  }

  /// <summary>
  /// Resource strings of the shared runtime; they come from the same messages as ErrorMessages.
  /// </summary>
  partial class ResourceStrings
  {
    public static string GetString(string key)
    {
      return ErrorMessages.GetString(key);
    }

    public static string GetString(string key, params object[] args)
    {
      return GetValue(key, args);
    }
  }
}
