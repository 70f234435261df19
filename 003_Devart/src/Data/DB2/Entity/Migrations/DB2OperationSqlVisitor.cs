/*
 * DB2 form of the migration operation visitor: it supplies DB2 helpers for type names, literals,
 * name options, formatters and quoting through factory overrides, and adjusts three operations.
 * Renamed tables get only the bare new name, created and dropped indexes get the table's schema
 * put in front of an unqualified index name, and geometry columns get no default literal.
 */
using System;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using ColumnNode = Devart.Common.Entity.Migrations.ColumnNode;

namespace Devart.Data.DB2.Entity.Migrations
{
  internal class DB2OperationSqlVisitor : MigrationSqlGenerator2
  {
    internal DB2OperationSqlVisitor(ProviderInfo initializer, object providerState, object connectionState, object statementContext, DateTime lastCallUTC) :
        base(initializer, providerState, connectionState, statementContext, lastCallUTC)
    {
    }

    protected override MigrationCommand BuildRenameTable(RenameTableOperation operation)
    {
      var command = StatementFactory.RenameTable();
      // The old name stays fully qualified, while only the name part of NewName is used.
      command.SetOldName(QuoteQualifiedName(operation.Name));
      string schemaName;
      string name;
      SplitNameOmittingDefaultSchema(operation.NewName, out schemaName, out name);
      command.SetNewName(QuoteIdentifier(name));
      return command;
    }

    protected override string GetDefaultLiteral(ColumnNode context, PrimitiveTypeKind primitiveType, int maxLength)
    {
      if (primitiveType == PrimitiveTypeKind.Geometry)
        return null;
      else
        return base.GetDefaultLiteral(context, primitiveType, maxLength);
    }

    protected override MigrationCommand BuildCreateIndex(CreateIndexOperation operation)
    {
      CreateIndexNode command = (CreateIndexNode)base.BuildCreateIndex(operation);
      IndexCommand index = (IndexCommand)command.GetStatement();
      index.SetName(AddSchema(index.GetName(), index.GetTable()));
      return command;
    }

    protected override MigrationCommand BuildDropIndex(DropIndexOperation operation)
    {
      DropIndexCommand command = (DropIndexCommand)base.BuildDropIndex(operation);
      command.SetName(AddSchema(command.GetName(), command.GetTable()));
      return command;
    }

    /// <summary>
    /// Acts only when the index name has no dot and the table name has exactly one dot that is
    /// neither first nor last; e.g. index "IX_A" on table "S1.Orders" becomes the quoted "S1"
    /// joined with "IX_A". When the split leaves no schema, the name is returned unchanged.
    /// </summary>
    private string AddSchema(string id, string table)
    {
      if (id.IndexOf(".") < 0)
      {
        int i = table.IndexOf(".");
        if (i > 0 && i + 1 < table.Length && i == table.LastIndexOf("."))
        {
          string schema;
          string name;
          SplitNameOmittingDefaultSchema(table, out schema, out name);
          if (!string.IsNullOrEmpty(schema))
            return JoinNameParts(QuoteIdentifier(schema), id);
        }
      }
      return id;
    }

    protected override ProviderHelper CreateTypeNameBuilder()
    {
      return new DB2ProviderHelper(Manifest);
    }

    protected override TypeMapper CreateLiteralGenerator()
    {
      return new DB2TypeMapper(Manifest);
    }

    protected override MigrationOptions CreateOptions()
    {
      return new DB2SqlNameProvider(Manifest);
    }

    protected override DataTypeFormatter CreateNodeFactory()
    {
      return DB2DataTypeFormatter.Instance;
    }

    protected override DdlStatementFactory CreateStatementFactory()
    {
      return DB2FunctionFormatter.Instance;
    }

    protected override ProviderContext CreateContext()
    {
      // The cast relies on CreateOptions having produced a DB2SqlNameProvider.
      return new DB2SqlFactory((DB2SqlNameProvider)Options);
    }

    protected override void OnGenerationCompleted()
    {
    }

    protected override string QuoteIdentifier(string name)
    {
      return DB2SqlEscaper.QuoteIdentifier(name);
    }

    protected override string UnquoteIdentifier(string name)
    {
      return DB2SqlEscaper.UnquoteIdentifier(name);
    }

    private DB2ProviderManifest Manifest
    {
      // The cast relies on the provider info being a DB2ProviderManifest, which
      // DB2StatementGenerator passes in.
      get { return (DB2ProviderManifest)Provider; }
    }
  }
}
