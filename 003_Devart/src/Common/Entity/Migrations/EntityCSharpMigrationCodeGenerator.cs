/*
 * Strips a leading "dbo." schema from table names in migration operations, and fills in a missing
 * precision on date and time columns, before the Entity Framework C# generator writes migration
 * source. The generator overrides pass the whole operation list, and then each column just before
 * it is written, to DboSchemaRewriter. The list is left unchanged unless the schema configuration
 * asks to omit the default schema. When it does, table and column operations are rebuilt as new
 * instances with the shortened name. Index, key and foreign-key operations are edited in place,
 * and foreign-key operations are dropped when the configured features report foreign keys as
 * unsupported.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;

namespace Devart.Common.Entity.Migrations
{
  public abstract class EntityCSharpMigrationCodeGenerator : CSharpMigrationCodeGenerator
  {
    /// <summary>
    /// One rewriter per generator; it keeps no state, so every decision is read from
    /// ConfigurationHost at call time.
    /// </summary>
    private DboSchemaRewriter _helper;

    public EntityCSharpMigrationCodeGenerator() 
    {
      _helper = new DboSchemaRewriter();
    }

    /// <summary>
    /// ExcludeOperations is an iterator, so rewriting happens while the base generator enumerates
    /// the list; the index, key and foreign-key checks change the caller's own operation objects.
    /// </summary>
    protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace, string className)
    {
      operations = _helper.RewriteOperations(operations);
      return base.Generate(operations, @namespace, className);
    }
    
    /// <summary>
    /// Precision is set on the column before the base writes it, so the emitted column call carries
    /// it, and the model keeps the value afterwards.
    /// </summary>
    protected override void Generate(ColumnModel column, IndentedTextWriter writer, bool emitName = false)
    {
      _helper.ApplyDefaultPrecision(column);
      base.Generate(column, writer, emitName);
    }
  }

  /// <summary>
  /// Used by both the C# and the Visual Basic generator bases, so a change here affects both
  /// languages.
  /// </summary>
  internal class DboSchemaRewriter
  {
    public DboSchemaRewriter()
    {
    }

    /// <summary>
    /// Fills only a missing precision, and only for DateTime, DateTimeOffset and TimeSpan columns,
    /// taking it from the precision facet of the column's TypeUsage; if PrecisionFacetReader finds
    /// none, Precision stays null, and an explicit precision, even 0, is never replaced.
    /// </summary>
    public void ApplyDefaultPrecision(ColumnModel column)
    {
      byte precision = 0;
      if (!column.Precision.HasValue)
      {
        if (column.ClrType == typeof(DateTime) || column.ClrType == typeof(DateTimeOffset) || column.ClrType == typeof(TimeSpan))
          if (PrecisionFacetReader.TryGetPrecision(column.TypeUsage, ref precision))
            column.Precision = precision;
      }
    }

    public IEnumerable<MigrationOperation> RewriteOperations(IEnumerable<MigrationOperation> operations)
    {
      if (ConfigurationHost.Schemas().OmitDefaultSchema())
        return ExcludeOperations(operations);
      else
        return operations;
    }

    private IEnumerable<MigrationOperation> ExcludeOperations(IEnumerable<MigrationOperation> operations)
    {
      foreach (MigrationOperation operation in operations)
      {
        // A null result means the operation is left out of the output.
        MigrationOperation op = ExcludeOperation(operation);
        if (op != null)
          yield return op;
      }
    }

    /// <summary>
    /// Dispatches on OperationClassifier's kind and casts to the matching type; only the two
    /// foreign-key kinds can return null.
    /// </summary>
    private MigrationOperation ExcludeOperation(MigrationOperation operation)
    {
      switch (OperationClassifier.GetKind(operation))
      {
        case OperationKind.CreateTableOperation:
          return CheckCreateTableOperation((CreateTableOperation)operation);
        case OperationKind.DropTableOperation:
          return CheckDropTableOperation((DropTableOperation)operation);
        case OperationKind.RenameTableOperation:
          return CheckRenameTableOperation((RenameTableOperation)operation);
        case OperationKind.MoveTableOperation:
          // Move operations pass through unchanged, so their names keep any "dbo." prefix.
          return (MoveTableOperation)operation;
        case OperationKind.AddColumnOperation:
          return CheckAddColumnOperation((AddColumnOperation)operation);
        case OperationKind.AlterColumnOperation:
          return CheckAlterColumnOperation((AlterColumnOperation)operation);
        case OperationKind.RenameColumnOperation:
          return CheckRenameColumnOperation((RenameColumnOperation)operation);
        case OperationKind.DropColumnOperation:
          return CheckDropColumnOperation((DropColumnOperation)operation);
        case OperationKind.CreateIndexOperation:
          return CheckCreateIndexOperation((CreateIndexOperation)operation);
        case OperationKind.DropIndexOperation:
          return CheckDropIndexOperation((DropIndexOperation)operation);
        case OperationKind.AddPrimaryKeyOperation:
          return CheckAddPrimaryKeyOperation((AddPrimaryKeyOperation)operation);
        case OperationKind.DropPrimaryKeyOperation:
          return CheckDropPrimaryKeyOperation((DropPrimaryKeyOperation)operation);
        case OperationKind.AddForeignKeyOperation:
          // Foreign-key operations vanish entirely when the feature is unsupported, before any
          // name rewriting is tried.
          if (!ConfigurationHost.Features().ForeignKeys().Supported())
            return null;
          return CheckAddForeignKeyOperation((AddForeignKeyOperation)operation);
        case OperationKind.DropForeignKeyOperation:
          if (!ConfigurationHost.Features().ForeignKeys().Supported())
            return null;
          return CheckDropForeignKeyOperation((DropForeignKeyOperation)operation);
        case OperationKind.SqlOperation:
          return CheckSqlOperation((SqlOperation)operation);
        // History-table operations and any unlisted kind pass through untouched.
        case OperationKind.DeleteHistoryOperation:
        case OperationKind.InsertHistoryOperation:
          return operation;
        default:
          return operation;
      }
    }

    /// <summary>
    /// Builds a new operation rather than renaming, e.g. "dbo.Orders" becomes "Orders"; the same
    /// ColumnModel objects and primary key are attached to the copy, and anonymous arguments are
    /// copied over.
    /// </summary>
    private MigrationOperation CheckCreateTableOperation(CreateTableOperation operation)
    {
      if (!NeedToProcess(operation.Name))
        return operation;

      CreateTableOperation newOperation = CopyArguments(new CreateTableOperation(RemoveOwner(operation.Name), null), operation);
      foreach (ColumnModel column in operation.Columns)
      {
        newOperation.Columns.Add(column);
      }
      if (operation.PrimaryKey != null)
        newOperation.PrimaryKey = operation.PrimaryKey;
      
      return newOperation;
    }

    private MigrationOperation CheckDropTableOperation(DropTableOperation operation)
    {
      if (!NeedToProcess(operation.Name))
        return operation;

      // The Inverse is passed along as is, so its own table name is not rewritten.
      return CopyArguments(new DropTableOperation(RemoveOwner(operation.Name), (CreateTableOperation)operation.Inverse, null), operation);
    }

    protected MigrationOperation RewriteMoveTable(MoveTableOperation operation)
    {
      return operation;
    }

    private MigrationOperation CheckRenameTableOperation(RenameTableOperation operation)
    {
      // Rewritten when either name has the prefix; both go through RemoveOwner, which leaves a
      // name without "dbo." as it is.
      if (!NeedToProcess(operation.Name) &&
          !NeedToProcess(operation.NewName))
        return operation;

      return CopyArguments(new RenameTableOperation(RemoveOwner(operation.Name), RemoveOwner(operation.NewName), null), operation);
    }

    /// <summary>
    /// Column operations are rebuilt with only the table name changed; the column model, column
    /// names and destructive flag carry over.
    /// </summary>
    private MigrationOperation CheckAddColumnOperation(AddColumnOperation operation)
    {
      if (!NeedToProcess(operation.Table))
        return operation;

      return CopyArguments(new AddColumnOperation(RemoveOwner(operation.Table), operation.Column, null), operation);
    }

    private MigrationOperation CheckAlterColumnOperation(AlterColumnOperation operation)
    {
      if (!NeedToProcess(operation.Table))
        return operation;

      return CopyArguments(new AlterColumnOperation(RemoveOwner(operation.Table), operation.Column, operation.IsDestructiveChange, null), operation);
    }

    private MigrationOperation CheckDropColumnOperation(DropColumnOperation operation)
    {
      if (!NeedToProcess(operation.Table))
        return operation;

      return CopyArguments(new DropColumnOperation(RemoveOwner(operation.Table), operation.Name, (AddColumnOperation)operation.Inverse, null), operation);
    }

    private MigrationOperation CheckRenameColumnOperation(RenameColumnOperation operation)
    {
      if (!NeedToProcess(operation.Table))
        return operation;

      return CopyArguments(new RenameColumnOperation(RemoveOwner(operation.Table), operation.Name, operation.NewName, null), operation);
    }

    /// <summary>
    /// Index, key and foreign-key operations have settable table names, so they are edited in place
    /// instead of copied.
    /// </summary>
    private MigrationOperation CheckCreateIndexOperation(CreateIndexOperation operation)
    {
      if (NeedToProcess((operation).Table))
        (operation).Table = RemoveOwner((operation).Table);
      return operation;
    }

    private MigrationOperation CheckDropIndexOperation(DropIndexOperation operation)
    {
      if (NeedToProcess((operation).Table))
        (operation).Table = RemoveOwner((operation).Table);
      return operation;
    }

    private MigrationOperation CheckAddPrimaryKeyOperation(AddPrimaryKeyOperation operation)
    {
      if (NeedToProcess((operation).Table))
        (operation).Table = RemoveOwner((operation).Table);
      return operation;
    }

    private MigrationOperation CheckDropPrimaryKeyOperation(DropPrimaryKeyOperation operation)
    {
      if (NeedToProcess((operation).Table))
        (operation).Table = RemoveOwner((operation).Table);
      return operation;
    }

    private MigrationOperation CheckAddForeignKeyOperation(AddForeignKeyOperation operation)
    {
      // Principal and dependent tables are checked separately, so only the side that has the
      // prefix changes.
      if (NeedToProcess((operation).PrincipalTable))
        (operation).PrincipalTable = RemoveOwner((operation).PrincipalTable);

      if (NeedToProcess((operation).DependentTable))
        (operation).DependentTable = RemoveOwner((operation).DependentTable);
      return operation;
    }

    private MigrationOperation CheckDropForeignKeyOperation(DropForeignKeyOperation operation)
    {
      if (NeedToProcess((operation).PrincipalTable))
        (operation).PrincipalTable = RemoveOwner((operation).PrincipalTable);

      if (NeedToProcess((operation).DependentTable))
        (operation).DependentTable = RemoveOwner((operation).DependentTable);
      return operation;
    }

    private MigrationOperation CheckSqlOperation(SqlOperation operation)
    {
      // Raw SQL is returned untouched; any "dbo." inside its text stays.
      return operation;
    }

    /// <summary>
    /// The anonymous arguments go over as dictionary entries: EF 5 reads the object given to an
    /// operation's constructor by its properties, and the dictionary's indexer makes that throw.
    /// </summary>
    private static T CopyArguments<T>(T target, MigrationOperation source) where T : MigrationOperation
    {
      // Keys already on the target are overwritten by the source's values.
      foreach (KeyValuePair<string, object> argument in source.AnonymousArguments)
        target.AnonymousArguments[argument.Key] = argument.Value;
      return target;
    }

    private static bool NeedToProcess(string id)
    {
      if (ConfigurationHost.Schemas().OmitDefaultSchema())
        return id != null && id.StartsWith("dbo.");
      else
        return false;
    }

    private static string RemoveOwner(string id)
    {
      // Replace removes every "dbo." in the string, not only a leading one; "dbo.Orders" gives
      // "Orders", and null comes back as null.
      if (ConfigurationHost.Schemas().OmitDefaultSchema() &&
          id != null)
        return id.Replace("dbo.", string.Empty);
      else
        return id;
    }
  }
}
