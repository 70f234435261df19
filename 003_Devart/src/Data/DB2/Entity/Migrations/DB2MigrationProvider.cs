/*
 * DB2's parts of migration generation, each over the EF provider's DB2 classes: nodes
 * (Db2ObjectFactory), commands (Db2ActionFactory), SQL (Db2SqlGenerator2), literals
 * (Db2LiteralFormatter), store types (DB2ProviderServices), identifier quoting (IdentifierQuoter) and the
 * server's limits.
 */
using System.Data.Metadata.Edm;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.DB2.Entity.Migrations
{
  internal class DB2DataTypeFormatter : DataTypeFormatter
  {
    internal static readonly DB2DataTypeFormatter Instance = new DB2DataTypeFormatter();

    private DB2DataTypeFormatter()
      : base(Db2ObjectFactory.Instance)
    {
    }
  }

  internal class DB2FunctionFormatter : DdlStatementFactory
  {
    internal static readonly DB2FunctionFormatter Instance = new DB2FunctionFormatter();

    private DB2FunctionFormatter()
      : base(Db2ActionFactory.Instance)
    {
    }
  }

  internal class DB2StatementBuilder : StatementBuilder
  {
    private readonly DB2ProviderManifest manifest;

    internal DB2StatementBuilder(DB2ProviderManifest manifest)
    {
      this.manifest = manifest;
    }

    protected override SqlGeneratorBase CreateSqlGenerator()
    {
      return new Db2SqlGenerator2(manifest.GetServerVersion());
    }

    protected override DbActionFactory Actions
    {
      get { return DB2FunctionFormatter.Instance.Actions; }
    }

    protected override DbObjectBase Objects
    {
      get { return DB2DataTypeFormatter.Instance.Objects; }
    }
  }

  internal class DB2TypeMapper : TypeMapper
  {
    internal DB2TypeMapper(DB2ProviderManifest manifest)
      : base(new Db2LiteralFormatter(manifest.GetServerVersion()))
    {
    }
  }

  internal class DB2ProviderHelper : ProviderHelper
  {
    private readonly DB2ProviderManifest manifest;

    internal DB2ProviderHelper(DB2ProviderManifest manifest)
    {
      this.manifest = manifest;
    }

    public override string GetStoreTypeName(TypeUsage typeUsage, bool isIdentity, string storeType)
    {
      return manifest.GetStoreTypeText(typeUsage, isIdentity, storeType);
    }
  }

  /// <summary>
  /// DB2 allows one identity column per table, on any column; names are up to 128 characters. The
  /// index name is qualified by the DB2 visitor itself, and the principal table keeps its schema.
  /// </summary>
  internal class DB2SqlNameProvider : MigrationOptions
  {
    private const int MaxIdentifierLength = 128;

    private readonly DB2ProviderManifest manifest;

    internal DB2SqlNameProvider(DB2ProviderManifest manifest)
    {
      this.manifest = manifest;
    }

    public override bool AllowsMultipleIdentityColumns() { return false; }
    public override bool AllowsIdentityOnNonKeyColumns() { return true; }
    public override bool UseQualifiedIndexTableName() { return true; }
    public override bool QualifyCreateIndexName() { return false; }
    public override bool QualifyDropIndexName() { return false; }
    public override bool QualifyPrincipalTableName() { return true; }
    public override int MaxIndexNameLength() { return MaxIdentifierLength; }
    public override int MaxConstraintNameLength() { return MaxIdentifierLength; }
  }

  internal class DB2SqlFactory : ProviderContext
  {
    private readonly DB2SqlNameProvider options;

    internal DB2SqlFactory(DB2SqlNameProvider options)
    {
      this.options = options;
    }

    internal DB2SqlNameProvider Options
    {
      get { return options; }
    }
  }

  /// <summary>
  /// QuoteIdentifier() quotes a DB2 identifier, UnquoteIdentifier() removes the quotes.
  /// </summary>
  internal static class DB2SqlEscaper
  {
    internal static string QuoteIdentifier(string name)
    {
      return IdentifierQuoter.QuoteIfConfigured(name);
    }

    internal static string UnquoteIdentifier(string name)
    {
      return IdentifierQuoter.UnquoteIdentifier(name);
    }
  }
}
