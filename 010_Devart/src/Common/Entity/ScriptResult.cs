/*
 * The script a SqlGeneratorBase writes (TransientErrorDetectorBase: its statements, and the
 * dialect's test of which server errors a statement may ignore or retry), the retry policy it tests
 * against, the identifier formatter base and the restriction set that filters catalog queries by
 * schema and table.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Error codes that a statement or a retry policy accepts.
  /// </summary>
  internal class RetryPolicyConfig
  {
    private readonly List<int> errorCodes;

    public RetryPolicyConfig(IEnumerable<int> errorCodes)
    {
      this.errorCodes = new List<int>(errorCodes);
    }

    public List<int> ErrorCodes
    {
      get { return errorCodes; }
    }
  }

  /// <summary>
  /// The statements of a script and the dialect's rule for telling server errors apart.
  /// </summary>
  internal abstract class TransientErrorDetectorBase
  {
    private readonly List<ScriptStatement> statements = new List<ScriptStatement>();
    private readonly VersionInfo versionInfo;

    protected TransientErrorDetectorBase(VersionInfo versionInfo)
    {
      this.versionInfo = versionInfo;
    }

    protected abstract bool IsTransient(RetryPolicyConfig config, Exception exception);

    protected abstract string ProviderName { get; }

    protected abstract string ProviderVersion { get; }

    public void Add(ScriptStatement statement)
    {
      statements.Add(statement);
    }

    public List<ScriptStatement> Statements
    {
      get { return statements; }
    }

    /// <summary>
    /// True when the error is one the statement lists as harmless (e.g. a missing object on DROP).
    /// </summary>
    public bool IsIgnorable(ScriptStatement statement, Exception exception)
    {
      if (statement.ErrorCodes.Count == 0)
        return false;
      return IsTransient(new RetryPolicyConfig(statement.ErrorCodes), exception);
    }
  }

  /// <summary>
  /// Formats identifiers for a dialect.
  /// </summary>
  internal abstract class SchemaProviderBase
  {
    private readonly ProviderCapabilities capabilities;

    protected SchemaProviderBase(ProviderCapabilities capabilities)
    {
      this.capabilities = capabilities;
    }

    protected abstract string QuoteIdentifier(string name);

    protected ProviderCapabilities Capabilities
    {
      get { return capabilities; }
    }

    public string FormatIdentifier(string name)
    {
      return QuoteIdentifier(name);
    }
  }

  /// <summary>
  /// Schema/table pairs a catalog query is restricted to, written as a condition on given columns.
  /// An exclude part restricts "all schemas" to the user's (non-system) ones.
  /// </summary>
  internal abstract class RestrictionSet
  {
    /// <summary>
    /// Stands for "the current schema" where a model object has no schema.
    /// </summary>
    internal const string ExcludeChar = "*";

    private readonly List<KeyValuePair<string, string>> includeParts = new List<KeyValuePair<string, string>>();
    private bool excludeSystem;

    public void AddExcludePart()
    {
      excludeSystem = true;
    }

    public void AddIncludePart(string schemaName, string tableName)
    {
      includeParts.Add(new KeyValuePair<string, string>(schemaName, tableName));
    }

    public void AddIncludePart(List<string> schemaNames)
    {
      foreach (string schemaName in schemaNames)
        includeParts.Add(new KeyValuePair<string, string>(schemaName, null));
    }

    /// <summary>
    /// The expression for the current schema in the dialect.
    /// </summary>
    protected abstract string CurrentSchemaExpression { get; }

    /// <summary>
    /// The pattern of system schema names, excluded when all schemas are considered.
    /// </summary>
    protected abstract string SystemSchemaPattern { get; }

    /// <summary>
    /// A condition on the schema column (and the table column when given).
    /// </summary>
    public string GetSampleByFields(params string[] fields)
    {
      StringBuilder sql = new StringBuilder();
      List<string> parts = new List<string>();
      foreach (KeyValuePair<string, string> part in includeParts)
      {
        string condition = fields[0] + " = " + SchemaValue(part.Key);
        if (fields.Length > 1 && part.Value != null)
          condition = "(" + condition + " AND " + fields[1] + " = " + Literal(part.Value) + ")";
        parts.Add(condition);
      }
      if (parts.Count > 0)
        sql.Append("(").Append(string.Join(" OR ", parts.ToArray())).Append(")");
      if (excludeSystem)
      {
        if (sql.Length > 0)
          sql.Append(" AND ");
        sql.Append(fields[0]).Append(" NOT LIKE ").Append(Literal(SystemSchemaPattern));
      }
      if (sql.Length == 0)
        sql.Append("1 = 0");
      return sql.ToString();
    }

    private string SchemaValue(string schemaName)
    {
      if (schemaName == ExcludeChar)
        return CurrentSchemaExpression;
      return Literal(schemaName);
    }

    /// <summary>
    /// A catalog name as an SQL string literal (quotes doubled).
    /// </summary>
    protected static string Literal(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
  }
}
