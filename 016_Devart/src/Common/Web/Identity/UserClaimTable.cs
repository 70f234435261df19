/*
 * Claim table with string keys, passing the data source to the generic-key version.
 */
namespace Devart.Common.Web.Identity
{
	public class UserClaimTable<TIdentityUser> : UserClaimTable<TIdentityUser, string> where TIdentityUser : IdentityUser<string>, new()
	{
		public UserClaimTable(DbDataSource dataSource) : base(dataSource)
		{ }
	}
}
