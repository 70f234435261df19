/*
 * Adapts the shared migrations history repository to DB2. History-table DDL is written without IF
 * NOT EXISTS, SQL work goes through a DB2DatabaseCreator, and the table script is built for the
 * detected server version.
 */
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
  internal class DB2HistoryRepository : Db2HistoryRepository
  {
    public DB2HistoryRepository(HistoryRepositoryDependencies dependencies, RelationalDatabaseCreatorDependencies creatorDependencies, IRelationalTypeMapper typeMapper)
      : base(dependencies, creatorDependencies, typeMapper)
    {
    }

    protected override bool UseIfNotExists
    {
      get
      {
        return false;
      }
    }

    protected override ScriptedDatabaseCreator CreateSqlHelper()
    {
      return (ScriptedDatabaseCreator) new DB2DatabaseCreator(this.CreatorDependencies, this.RawSqlCommandBuilderProperty, this.TypeMapper);
    }

    protected override ScriptWriter CreateHistoryTable()
    {
      return new DB2DdlScript(this.ServerVersionInfo);
    }

    protected Db2VersionInfo ServerVersionInfo
    {
      get
      {
        // The type-mapper factory held by the base must be a Db2VersionInfo; otherwise this cast
        // throws.
        return (Db2VersionInfo) this.TypeMapperFactory;
      }
    }
  }
}
