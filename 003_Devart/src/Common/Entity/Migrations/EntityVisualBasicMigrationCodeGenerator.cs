/*
 * Gives the Visual Basic migration generator the same rewriting as the C# one: the operation list
 * goes through DboSchemaRewriter before source is generated, and each column gets its default date
 * and time precision just before it is written.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Rewrites operations and column models before the Entity Framework Visual Basic generator turns
  /// them into migration source.
  /// </summary>
  public abstract class EntityVisualBasicMigrationCodeGenerator : VisualBasicMigrationCodeGenerator
  {
    private DboSchemaRewriter _helper;

    public EntityVisualBasicMigrationCodeGenerator()
    {
      _helper = new DboSchemaRewriter();
    }

    protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace, string className)
    {
      operations = _helper.RewriteOperations(operations);
      return base.Generate(operations, @namespace, className);
    }
    
    /// <summary>
    /// The column is changed in place, so the filled precision stays on the model after generation.
    /// </summary>
    protected override void Generate(ColumnModel column, IndentedTextWriter writer, bool emitName = false)
    {
      _helper.ApplyDefaultPrecision(column);
      base.Generate(column, writer, emitName);
    }
  }
}
