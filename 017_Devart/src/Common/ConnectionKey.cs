/*
 * Parses a connection string into canonical keyword/value pairs and serves as the key under which
 * pools and transaction registries keep connections. Every spelling of a keyword is mapped to its
 * canonical name through the provider's keyword table, so Host=x and Server=x give equal keys.
 * Typed readers (GetString for text, GetInt and GetBool) return a default for a missing keyword and throw
 * ArgumentException for a value that cannot be converted. Two keys are equal when IsSameOptions
 * says so; the hash is recomputed from the canonical pairs whenever a value changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
  public abstract class ConnectionKey : DbConnectionStringBuilder
  {
    private readonly Hashtable keywordMap;
    private int hashCode;

    /// <summary>
    /// Unknown keywords are rejected with ArgumentException, and a keyword given twice keeps its
    /// last value, as with any ADO.NET connection string.
    /// </summary>
    internal ConnectionKey(string connectionString, Hashtable keywordMap, bool useOdbcRules)
      : base(useOdbcRules)
    {
      this.keywordMap = keywordMap;
      if (!string.IsNullOrEmpty(connectionString))
      {
        DbConnectionStringBuilder parser = new DbConnectionStringBuilder(useOdbcRules);
        parser.ConnectionString = connectionString;
        foreach (string keyword in parser.Keys)
          this[keyword] = parser[keyword];
      }
      ComputeHash();
    }

    /// <summary>
    /// Reads and writes through the canonical name, so builder["Pwd"] and builder["Password"]
    /// are the same entry.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        object value;
        if (base.TryGetValue(GetCanonicalName(keyword), out value))
          return value;
        return null;
      }
      set
      {
        string name = GetCanonicalName(keyword);
        if (value == null)
          base.Remove(name);
        else
          base[name] = value;
        ComputeHash();
      }
    }

    private string GetCanonicalName(string keyword)
    {
      if (keyword == null)
        throw new ArgumentNullException("keyword");
      string name = keywordMap != null ? (string)keywordMap[keyword.Trim()] : keyword;
      if (name == null)
        throw new ArgumentException(ErrorMessages.GetMessage("UnknownConnectionOption", (object)keyword));
      return name;
    }

    /// <summary>
    /// Text value of a canonical keyword, or the default when it is absent.
    /// </summary>
    internal string GetString(string name, string defaultValue)
    {
      object value;
      if (!base.TryGetValue(name, out value) || value == null)
        return defaultValue;
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    internal int GetInt(string name, int defaultValue)
    {
      string text = GetString(name, null);
      if (text == null || text.Trim().Length == 0)
        return defaultValue;
      int result;
      if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object)name));
      return result;
    }

    /// <summary>
    /// Accepts true/false, yes/no and 1/0 in any case.
    /// </summary>
    internal bool GetBool(string name, bool defaultValue)
    {
      string text = GetString(name, null);
      if (text == null || text.Trim().Length == 0)
        return defaultValue;
      switch (text.Trim().ToLowerInvariant())
      {
        case "true":
        case "yes":
        case "1":
          return true;
        case "false":
        case "no":
        case "0":
          return false;
        default:
          throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object)name));
      }
    }

    /// <summary>
    /// True when the canonical keyword was given in the connection string.
    /// </summary>
    internal bool HasKeyword(string name)
    {
      return base.ContainsKey(name);
    }

    /// <summary>
    /// Replaces the text of a canonical keyword, so ConnectionString reflects the new value.
    /// </summary>
    internal void SetString(string name, string value)
    {
      this[name] = value;
    }

    /// <summary>
    /// The base part of IsSameOptions: both keys are of the same provider type.
    /// </summary>
    internal bool IsSameKeyType(object obj)
    {
      ConnectionKey other = obj as ConnectionKey;
      return other != null && other.GetType() == GetType();
    }

    /// <summary>
    /// The connection string for traces and pool names; without secrets when hidePassword is set.
    /// </summary>
    internal string GetConnectionString(bool hidePassword)
    {
      StringBuilder text = new StringBuilder();
      foreach (string name in base.Keys)
      {
        if (hidePassword && name.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
          continue;
        if (hidePassword && name.IndexOf("Pwd", StringComparison.OrdinalIgnoreCase) >= 0)
          continue;
        DbConnectionStringBuilder.AppendKeyValuePair(text, name, GetString(name, ""));
      }
      return text.ToString();
    }

    /// <summary>
    /// Local transaction scope: one connection per transaction, which TransactionConnections
    /// enforces.
    /// </summary>
    internal bool IsTransactionScopeLocal()
    {
      return GetTransactionScopeLocal();
    }

    public virtual bool GetEnlist()
    {
      return false;
    }

    public virtual bool GetTransactionScopeLocal()
    {
      return false;
    }

    public virtual bool GetValidateConnection()
    {
      return false;
    }

    public virtual bool IsSameOptions(object obj)
    {
      return IsSameKeyType(obj);
    }

    public virtual int ComputeHashCode()
    {
      return hashCode;
    }

    /// <summary>
    /// Built from the sorted canonical pairs, so keys with equal options hash alike whatever
    /// spelling or order the connection strings used.
    /// </summary>
    private void ComputeHash()
    {
      List<string> names = new List<string>();
      foreach (string name in base.Keys)
        names.Add(name);
      names.Sort(StringComparer.OrdinalIgnoreCase);
      int hash = 17;
      foreach (string name in names)
        hash = unchecked(hash * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(name) * 7 + GetString(name, "").GetHashCode());
      hashCode = hash;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
        return true;
      return IsSameOptions(obj);
    }

    public override int GetHashCode()
    {
      return ComputeHashCode();
    }
  }
}
