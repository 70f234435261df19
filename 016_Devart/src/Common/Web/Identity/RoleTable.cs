/*
 * Role table with string keys, passing the data source to the generic-key version.
 */
namespace Devart.Common.Web.Identity
{
	public class RoleTable<TIdentityRole> : RoleTable<TIdentityRole, string> where TIdentityRole : IdentityRole<string>, new()
	{
		public RoleTable(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
