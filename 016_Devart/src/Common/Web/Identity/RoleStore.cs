/*
 * Role store that carries out each role operation synchronously against one role table and hands
 * back an already finished task. The constructor asks the data source for a table factory and
 * keeps only the role table it builds. Each write checks its argument for null first, and a name
 * lookup rejects blank names. Dispose clears the table reference, so the store can't be used
 * afterwards.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
	public abstract class RoleStore<TIdentityUser, TIdentityRole, TKey> : DbStore, IQueryableRoleStore<TIdentityRole, TKey>
		where TIdentityUser : IdentityUser<TKey>, new()
		where TIdentityRole : IdentityRole<TKey>, new()
	{
		private RoleTable<TIdentityRole, TKey> roleTable;

		protected RoleStore(DbDataSource dataSource) : base(dataSource)
		{
			var tableFactory = DataSource.CreateTableFactory<TIdentityUser, TIdentityRole, TKey>();
			this.roleTable = tableFactory.CreateRoleTable();
		}

		public Task CreateAsync(TIdentityRole role)
		{
			role.ThrowIfNull("role");
			this.roleTable.Insert(role);
			return CompletedTask();
		}

		public Task UpdateAsync(TIdentityRole role)
		{
			role.ThrowIfNull("role");
			this.roleTable.Update(role);
			return CompletedTask();
		}

		public Task DeleteAsync(TIdentityRole role)
		{
			role.ThrowIfNull("role");
			this.roleTable.Delete(role);
			return CompletedTask();
		}

		public Task<TIdentityRole> FindByIdAsync(TKey roleId)
		{
			// No null check on the id here; whatever the table returns for an unknown id is
			// wrapped unchanged.
			var role = this.roleTable.SelectByRoleId(roleId);
			return Task.FromResult(role);
		}

		public Task<TIdentityRole> FindByNameAsync(string roleName)
		{
			roleName.ThrowIfNullOrWhiteSpace("roleName");
			var role = this.roleTable.SelectByRoleName(roleName);
			return Task.FromResult(role);
		}

		public IQueryable<TIdentityRole> Roles
		{
			get
			{
				// The whole table is read into memory first, so queries on the result run in
				// process and not in the database.
				var list = this.roleTable.SelectAll();
				return list.AsQueryable();
			}
		}

		protected override void Dispose(bool disposing)
		{
			this.roleTable = null;
		}

		public TIdentityRole CreateIdentityUser()
		{
			// Builds an empty role through the parameterless constructor that the type constraint
			// requires.
			return new TIdentityRole();
		}
	}
}
