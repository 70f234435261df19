/*
 * Login table with string keys, passing the data source to the generic-key version.
 */
namespace Devart.Common.Web.Identity
{
	public class UserLoginTable<TIdentityUser> : UserLoginTable<TIdentityUser, string> where TIdentityUser : IdentityUser<string>, new()
	{
		public UserLoginTable(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
