/*
 * Table wrapper for the link between users and roles, with one row for each user id and role id
 * pair. Both columns form the row's identity, so deleting removes only the one pairing. Links are
 * never updated, only inserted or deleted. Reading by user returns the bare role ids, not role
 * objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Web.Identity
{
	public class UserRoleTable<TIdentityUser, TIdentityRole, TKey> : AspNetTable
		where TIdentityUser : IdentityUser<TKey>, new()
		where TIdentityRole : IdentityRole<TKey>, new()
	{
		protected const string UserIdColumnName = "UserId";
		protected const string RoleIdColumnName = "RoleId";

		public UserRoleTable(DbDataSource dataSource) : base(dataSource)
		{ }

		protected override string TableName
		{
			get { return "AspNetUserRoles"; }
		}

		protected override List<string> GetIdentityColumns()
		{
			List<string> result = new List<string>();
			result.Add(UserIdColumnName);
			result.Add(RoleIdColumnName);
			return result;
		}

		protected override List<string> GetInsertColumns()
		{
			List<string> result = new List<string>();
			result.Add(UserIdColumnName);
			result.Add(RoleIdColumnName);
			return result;
		}

		protected override bool IsUpdatable
		{
			get { return false; }
		}

		public virtual int Insert(TIdentityUser user, TIdentityRole role)
		{
			return ExecuteInsert(new object[] { user.Id, role.Id });
		}

		public virtual int Delete(TIdentityUser user, TIdentityRole role)
		{
			return ExecuteDelete(new object[] { user.Id, role.Id });
		}

		public virtual List<TKey> SelectRoleIdsByUserId(TKey userId)
		{
			// Null records are dropped here, unlike the claim and login tables, so each entry in
			// the result is a real role id.
			List<DataRecord> records = ReadRowsByColumn(UserIdColumnName, userId);
			return records
				.Where(x => x != null)
				.Select(x => (TKey)x[RoleIdColumnName])
				.ToList();
		}
	}
}
