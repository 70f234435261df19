/*
 * Factory that builds the five Identity table wrappers (users, roles, claims, logins, user-role
 * links) with matching type arguments, all sharing the data source given to the constructor. Every
 * call returns a new table instance, and each method is virtual, so a subclass can return derived
 * tables.
 */
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
	public class TableFactory<TIdentityUser, TIdentityRole, TKey> : ITableFactory<TIdentityUser, TIdentityRole, TKey>
		where TIdentityUser : IdentityUser<TKey>, new()
		where TIdentityRole : IdentityRole<TKey>, new()
	{
		public TableFactory(DbDataSource dataSource)
		{
			// Checked here so that no table is ever built over a null source.
			dataSource.ThrowIfNull("dataSource");
			DataSource = dataSource;
		}

		public virtual UserTable<TIdentityUser, TKey> CreateUserTable()
		{
			return new UserTable<TIdentityUser, TKey>(DataSource);
		}

		public virtual RoleTable<TIdentityRole, TKey> CreateRoleTable()
		{
			return new RoleTable<TIdentityRole, TKey>(DataSource);
		}

		public virtual UserClaimTable<TIdentityUser, TKey> CreateUserClaimsTable()
		{
			return new UserClaimTable<TIdentityUser, TKey>(DataSource);
		}

		public virtual UserLoginTable<TIdentityUser, TKey> CreateUserLoginTable()
		{
			return new UserLoginTable<TIdentityUser, TKey>(DataSource);
		}

		public virtual UserRoleTable<TIdentityUser, TIdentityRole, TKey> CreateUserRoleTable()
		{
			return new UserRoleTable<TIdentityUser, TIdentityRole, TKey>(DataSource);
		}

		protected DbDataSource DataSource { get; private set; }
	}
}
