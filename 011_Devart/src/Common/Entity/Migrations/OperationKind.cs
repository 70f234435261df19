/*
 * Lists the kinds of schema and data changes a migration can carry, as one enum without explicit
 * values.
 */
namespace Devart.Common.Entity.Migrations
{
  internal enum OperationKind
  {
    /// <summary>
    /// Members take their values from their position, starting at 0 and rising by one; for example,
    /// CreateTableOperation is 1 and DeleteDataOperation is 34. Inserting or reordering a member
    /// shifts the number of each member after it.
    /// </summary>
    UpdateDatabaseOperation,
    CreateTableOperation,
    DropTableOperation,
    MoveTableOperation,
    RenameTableOperation,
    AlterTableOperation,
    AddColumnOperation,
    AlterColumnOperation,
    DropColumnOperation,
    RenameColumnOperation,
    AddPrimaryKeyOperation,
    DropPrimaryKeyOperation,
    AddForeignKeyOperation,
    DropForeignKeyOperation,
    CreateIndexOperation,
    DropIndexOperation,
    RenameIndexOperation,
    AddUniqueConstraintOperation,
    DropUniqueConstraintOperation,
    CreateProcedureOperation,
    DropProcedureOperation,
    MoveProcedureOperation,
    RenameProcedureOperation,
    SqlOperation,
    HistoryOperation,
    EnsureSchemaOperation,
    DropSchemaOperation,
    CreateSequenceOperation,
    AlterSequenceOperation,
    RenameSequenceOperation,
    RestartSequenceOperation,
    DropSequenceOperation,
    InsertDataOperation,
    UpdateDataOperation,
    DeleteDataOperation,
  }
}
