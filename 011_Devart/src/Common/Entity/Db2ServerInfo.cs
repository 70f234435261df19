/*
 * Fixed names of the provider: the DB2 system schema, the migrations history table under its
 * EF Core name and under the name DB2 accepts unquoted, the dbo schema, the
 * prefixes of generated key, index and foreign key names, and what the server allows.
 */
using System;
using System.IO;

namespace Devart.Common.Entity
{
  internal static class Db2ServerInfo
  {
    /// <summary>
    /// Schema of DB2's built-in functions; it is left off function names.
    /// </summary>
    internal const string SystemSchema = "SYSIBM";

    /// <summary>
    /// EF Core's history table name, and the name it is mapped to: an ordinary DB2 identifier
    /// cannot begin with an underscore.
    /// </summary>
    internal const string LegacyTableName = "__EFMigrationsHistory";
    internal const string DefaultTableName = "EFMigrationsHistory";

    /// <summary>
    /// The schema that IgnoreDboSchemaName (ProviderOptions.UseDefaultSchemaName) leaves off names.
    /// </summary>
    internal static readonly string DefaultSchema = "dbo";
    internal static readonly string DefaultSchemaName = DefaultSchema;

    /// <summary>
    /// Whether the history table's EF Core name has a DB2 name to be mapped to; on DB2 it has
    /// (the mapping itself is switched by ProviderOptions.UseDefaultTableName).
    /// </summary>
    internal static bool IsDefaultNaming()
    {
      return true;
    }

    /// <summary>
    /// Commands carry their values as parameters.
    /// </summary>
    internal static bool GetSupportsParameters()
    {
      return true;
    }

    /// <summary>
    /// DB2 has no "(max)" length; a large string column gets an explicit length.
    /// </summary>
    internal static bool SupportsMaxSize()
    {
      return false;
    }

    /// <summary>
    /// Whether the process has an application configuration file to read settings from.
    /// </summary>
    internal static bool HasConfigurationFile()
    {
      string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
      return !string.IsNullOrEmpty(file) && File.Exists(file);
    }
  }

  /// <summary>
  /// Prefixes of generated names: PrimaryKeyPrefix "PK_", ForeignKeyPrefix "FK_", IndexPrefix "IX_".
  /// </summary>
  internal static class NamingConstants
  {
    internal const string PrimaryKeyPrefix = "PK_";
    internal const string ForeignKeyPrefix = "FK_";
    internal const string ForeignKeySuffix = "_FK";
    internal const string IndexPrefix = "IX_";
  }
}
