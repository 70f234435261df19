/*
 * What the migration generators look up beside the command model: the kind of an operation, the
 * base-class view of key and index operations, the history table's names, the default-name
 * prefixes, identifier truncation, the precision facet of a column, the host the migration runs
 * in, and the provider's code-first options (taken from the EF provider's configuration).
 */
using System;
using System.Data.Entity.Migrations.Model;
using System.Data.Metadata.Edm;
using System.Diagnostics;
using System.Globalization;
using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
  internal enum OperationKind
  {
    Unknown,
    CreateTableOperation,
    DropTableOperation,
    RenameTableOperation,
    MoveTableOperation,
    AddColumnOperation,
    AlterColumnOperation,
    RenameColumnOperation,
    DropColumnOperation,
    CreateIndexOperation,
    DropIndexOperation,
    AddPrimaryKeyOperation,
    DropPrimaryKeyOperation,
    AddForeignKeyOperation,
    DropForeignKeyOperation,
    SqlOperation,
    DeleteHistoryOperation,
    InsertHistoryOperation
  }

  /// <summary>
  /// Tells the kind of an operation by its exact type.
  /// </summary>
  internal static class OperationClassifier
  {
    public static OperationKind GetKind(MigrationOperation operation)
    {
      if (operation == null)
        throw new ArgumentNullException("operation");
      OperationKind kind;
      if (Enum.TryParse(operation.GetType().Name, false, out kind) &&
          operation.GetType().Namespace == typeof(MigrationOperation).Namespace)
        return kind;
      return OperationKind.Unknown;
    }
  }

  /// <summary>
  /// The base-class view of key and index operations (name, table, columns, default-name flag).
  /// </summary>
  internal static class OperationModelAccessor
  {
    public static PrimaryKeyOperation AsBaseOperation(PrimaryKeyOperation operation)
    {
      return operation;
    }

    public static IndexOperation AsBaseOperation(IndexOperation operation)
    {
      return operation;
    }

    public static ForeignKeyOperation AsBaseOperation(ForeignKeyOperation operation)
    {
      return operation;
    }
  }

  /// <summary>
  /// Names of the migration history table and its columns, as Entity Framework creates them.
  /// </summary>
  internal static class HistoryConstants
  {
    public const string HistoryTableName = "__MigrationHistory";
    public const string MigrationIdColumn = "MigrationId";
    public const string CreatedOnColumn = "CreatedOn";
    public const string ContextKeyColumn = "ContextKey";
    public const string ModelColumn = "Model";
    public const string ProductVersionColumn = "ProductVersion";
    public const string DefaultSchema = "dbo";
    public const string DefaultSchemaPrefix = DefaultSchema + ".";

    /// <summary>
    /// The name written instead of the history table's when it is renamed; null keeps the name.
    /// </summary>
    public static string ReplacementHistoryTableName { get; set; }

    public static bool IsHistoryTableRenamed()
    {
      return !string.IsNullOrEmpty(ReplacementHistoryTableName);
    }
  }

  /// <summary>
  /// Prefixes of the default names Entity Framework gives to keys and indexes.
  /// </summary>
  internal static class NamingPrefixes
  {
    public const string PrimaryKey = "PK";
    public const string ForeignKey = "FK";
    public const string Index = "IX";
  }

  /// <summary>
  /// Shortens a name to the server's limit: the head of the name is kept and its end is replaced by
  /// a hash of the whole name, so two long names that share the head stay different.
  /// </summary>
  internal static class IdentifierTruncator
  {
    private const int HashLength = 8;

    public static string Truncate(string type, string name, int maxIdentifierLength)
    {
      if (name == null || maxIdentifierLength <= 0 || name.Length <= maxIdentifierLength)
        return name;
      string hash = Hash(name);
      int headLength = maxIdentifierLength - hash.Length - 1;
      // A limit too small for a head keeps the prefix of the kind and as much hash as fits.
      if (headLength < 1)
        return (type + hash).Substring(0, maxIdentifierLength);
      return name.Substring(0, headLength) + "_" + hash;
    }

    /// <summary>
    /// FNV-1a over the characters: the same name gives the same hash on every run and runtime.
    /// </summary>
    private static string Hash(string name)
    {
      uint hash = 2166136261;
      foreach (char c in name)
      {
        hash ^= c;
        hash *= 16777619;
      }
      return hash.ToString("X8", CultureInfo.InvariantCulture).Substring(0, HashLength);
    }
  }

  /// <summary>
  /// TryGetPrecision() reads the precision of a column's type: the facet's value, or else the
  /// default that its description gives; false when the type has neither.
  /// </summary>
  internal static class PrecisionFacetReader
  {
    public static bool TryGetPrecision(TypeUsage typeUsage, ref byte precision)
    {
      Facet facet;
      if (typeUsage == null || !typeUsage.Facets.TryGetValue("Precision", false, out facet))
        return false;
      if (facet.Value is byte)
      {
        precision = (byte)facet.Value;
        return true;
      }
      if (facet.Description != null && facet.Description.DefaultValue is byte)
      {
        precision = (byte)facet.Description.DefaultValue;
        return true;
      }
      return false;
    }
  }

  internal enum HostKind
  {
    Application,
    PackageManagerConsole,
    DotNetCli,
    EfCommandLine
  }

  /// <summary>
  /// GetHostKind() tells where the migration runs: Visual Studio's Package Manager Console, the
  /// dotnet command line, Entity Framework's own command-line runner or an application.
  /// </summary>
  internal static class HostEnvironment
  {
    public static HostKind GetHostKind()
    {
      string name;
      using (Process process = Process.GetCurrentProcess())
        name = process.ProcessName;
      if (string.Equals(name, "devenv", StringComparison.OrdinalIgnoreCase))
        return HostKind.PackageManagerConsole;
      if (string.Equals(name, "dotnet", StringComparison.OrdinalIgnoreCase))
        return HostKind.DotNetCli;
      if (string.Equals(name, "migrate", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(name, "ef6", StringComparison.OrdinalIgnoreCase))
        return HostKind.EfCommandLine;
      return HostKind.Application;
    }
  }

  /// <summary>
  /// The options of migration generation, read from the EF provider's configuration (code-first
  /// options, workarounds, database script and SQL formatting).
  /// </summary>
  internal static class ConfigurationHost
  {
    private static readonly MigrationFeatures features = new MigrationFeatures();
    private static readonly MigrationSchemas schemas = new MigrationSchemas();
    private static readonly MigrationNaming naming = new MigrationNaming();
    private static readonly MigrationSyntax syntax = new MigrationSyntax();

    public static MigrationFeatures Features() { return features; }
    public static MigrationSchemas Schemas() { return schemas; }
    public static MigrationNaming Naming() { return naming; }
    public static MigrationSyntax Syntax() { return syntax; }
  }

  internal sealed class MigrationFeatures
  {
    public MigrationForeignKeys ForeignKeys() { return new MigrationForeignKeys(); }
  }

  internal sealed class MigrationForeignKeys
  {
    public bool Supported() { return EntityProviderConfig.GetDatabaseScript().GetForeignKey().GetQuoteNames(); }
  }

  internal sealed class MigrationSchemas
  {
    public bool IgnoreSchemas() { return EntityProviderConfig.GetWorkarounds().GetIgnoreSchemaName(); }
    public bool OmitDefaultSchema() { return EntityProviderConfig.GetWorkarounds().GetIgnoreDboSchemaName(); }
    public bool RenameHistoryTable() { return HistoryConstants.IsHistoryTableRenamed(); }
  }

  internal sealed class MigrationNaming
  {
    public bool UseLegacyIndexNames() { return EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName; }
    public bool StripIndexSchema() { return EntityProviderConfig.GetWorkarounds().GetIgnoreSchemaName(); }
    public bool RemoveSchemaFromDefaultNames() { return EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName; }
    public bool TruncateIdentifiers() { return EntityProviderConfig.CodeFirstOptions.TruncateLongDefaultNames; }
  }

  internal sealed class MigrationSyntax
  {
    public string EqualsOperator() { return EntityProviderConfig.Syntax().EqualsOperator(); }
    public string ListSeparator() { return EntityProviderConfig.Syntax().Separator(); }
  }
}
