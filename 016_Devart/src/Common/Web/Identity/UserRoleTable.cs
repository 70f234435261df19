/*
 * User-role table with string keys for both the user and the role types.
 */
namespace Devart.Common.Web.Identity
{
	public class UserRoleTable<TIdentityUser, TIdentityRole> : UserRoleTable<TIdentityUser, TIdentityRole, string>
		where TIdentityUser : IdentityUser<string>, new()
		where TIdentityRole : IdentityRole<string>, new()
	{
		public UserRoleTable(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
