/*
 * Plugs DB2 pieces into the shared statement pipeline: a DB2 visitor seeded with the base class's
 * state objects and LastRunTime, and a DB2 statement builder. Both cast the provider info to
 * DB2ProviderManifest.
 */
using System;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity.Migrations;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Migrations
{
  internal class DB2StatementGenerator : SqlStatementGeneratorBase
  {
    internal DB2StatementGenerator(DateTime lastCallUTC) : base(lastCallUTC)
    {
    }

    protected override StatementBuilder CreateStatementBuilder(ProviderInfo initializer)
    {
      return new DB2StatementBuilder((DB2ProviderManifest)initializer);
    }

    protected override MigrationSqlGenerator2 CreateOperationVisitor(ProviderInfo initializer)
    {
      return new DB2OperationSqlVisitor((DB2ProviderManifest)initializer, ProviderState, ConnectionState, StatementContext, LastRunTime);
    }
  }
}
