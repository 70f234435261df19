/*
 * Table factory with string keys; the role type must derive from the string-key IdentityRole
 * default class.
 */
namespace Devart.Common.Web.Identity
{
	public class TableFactory<TIdentityUser, TIdentityRole> : TableFactory<TIdentityUser, TIdentityRole, string>
		where TIdentityUser : IdentityUser<string>, new()
		where TIdentityRole : IdentityRole, new()
	{
		public TableFactory(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
