/*
 * Maps entity names for DB2 by unquoting them, and passes the manifest to its base class.
 */
namespace Devart.Data.DB2.Entity
{
  internal class Db2EntityNameMapper : Common.Entity.bm
  {
    public Db2EntityNameMapper(Db2ProviderManifest manifest) : base(manifest) { }

    protected override string MapEntityName(string name) => IdentifierQuoter.UnquoteIdentifier(name);
  }
}
