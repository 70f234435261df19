/*
 * User table with string keys, passing the data source to the generic-key version.
 */
namespace Devart.Common.Web.Identity
{
	public class UserTable<TIdentityUser> : UserTable<TIdentityUser, string> where TIdentityUser : IdentityUser<string>, new()
	{
		public UserTable(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
