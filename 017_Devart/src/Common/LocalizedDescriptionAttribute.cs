/*
 * Description attribute whose text is looked up by key, so designers and property grids show a
 * readable description for the provider's components. Unknown keys are shown as the key itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.Common
{
  /// <summary>
  /// Supplies a component or member description from the shared description table.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  public class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    private static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>(StringComparer.Ordinal)
    {
      { "DbCommand_Description", "Represents a SQL statement or stored procedure to execute against a database." },
      { "DbConnection_Description", "Represents an open connection to a database." },
      { "DbDataAdapter_Description", "Represents a set of data commands and a connection used to fill a DataSet and update a database." },
      { "DbCommandBuilder_Description", "Automatically generates single-table commands used to reconcile changes made to a DataSet with the database." },
      { "DbLoader_Description", "Loads rows into a database table." },
      { "DbScript_Description", "Executes a sequence of SQL statements." },
      { "DbDataTable_Description", "Represents a table of in-memory data filled from and saved to a database." },
      { "DbDataSet_Description", "Represents an in-memory cache of data." },
    };

    private readonly string key;
    private bool resolved;

    public LocalizedDescriptionAttribute(string key) : base(key)
    {
      this.key = key;
    }

    /// <summary>
    /// The text is resolved once, on first read.
    /// </summary>
    public override string Description
    {
      get
      {
        if (!resolved)
        {
          DescriptionValue = GetText(key);
          resolved = true;
        }
        return base.Description;
      }
    }

    internal static string GetText(string key)
    {
      string text;
      if (key != null && descriptions.TryGetValue(key, out text))
        return text;
      return key;
    }
  }
}
