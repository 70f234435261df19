using System.Collections.Generic;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Derives from the C# generator rather than a Visual Basic one, so its output follows C#
  /// generation.
  /// </summary>
  public abstract class EntityVisualBasicMigrationCodeGenerator : CSharpMigrationCodeGenerator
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
    
    protected override void Generate(ColumnModel column, IndentedTextWriter writer, bool emitName = false)
    {
      _helper.ApplyDefaultPrecision(column);
      base.Generate(column, writer, emitName);
    }
  }
}
