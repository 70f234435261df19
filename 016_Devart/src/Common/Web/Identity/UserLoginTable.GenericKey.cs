/*
 * Table wrapper for external logins, where each row links a user id to one pair of login provider
 * and provider key. All three columns together form the row's identity, so deleting a login
 * matches on user, provider and key. The reverse lookup from a provider and key to a user id
 * returns a success flag with an out value. Rows are never updated.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
	public class UserLoginTable<TIdentityUser, TKey> : AspNetTable where TIdentityUser : IdentityUser<TKey>, new()
	{
		protected const string UserIdColumnName = "UserId";
		protected const string LoginProviderColumnName = "LoginProvider";
		protected const string ProviderKeyColumnName = "ProviderKey";

		public UserLoginTable(DbDataSource dataSource) : base(dataSource)
		{ }

		protected override string TableName
		{
			get { return "AspNetUserLogins"; }
		}

		protected override List<string> GetIdentityColumns()
		{
			List<string> result = new List<string>();
			result.Add(UserIdColumnName);
			result.Add(LoginProviderColumnName);
			result.Add(ProviderKeyColumnName);
			return result;
		}

		/// <summary>
		/// This order must match the value array in Insert and Delete: user id, provider, key.
		/// </summary>
		protected override List<string> GetInsertColumns()
		{
			List<string> result = new List<string>();
			result.Add(UserIdColumnName);
			result.Add(LoginProviderColumnName);
			result.Add(ProviderKeyColumnName);
			return result;
		}

		protected override bool IsUpdatable
		{
			get { return false; }
		}

		public virtual int Insert(TIdentityUser user, UserLoginInfo login)
		{
			return ExecuteInsert(new object[] { user.Id, login.LoginProvider, login.ProviderKey });
		}

		public virtual int Delete(TIdentityUser user, UserLoginInfo login)
		{
			return ExecuteDelete(new object[] { user.Id, login.LoginProvider, login.ProviderKey });
		}

		/// <summary>
		/// The match uses provider and key only, not the user id, so this finds which user owns a
		/// given external login.
		/// </summary>
		public virtual bool TrySelectUserId(UserLoginInfo login, out TKey userId)
		{
			var columns = new Dictionary<string, object>();
			columns.Add(LoginProviderColumnName, login.LoginProvider);
			columns.Add(ProviderKeyColumnName, login.ProviderKey);

			// When more than one row matches, the row returned is the one FetchRowByColumns picks.
			DataRecord record = FetchRowByColumns(columns);
			if (record == null)
			{
				userId = default(TKey);
				return false;
			}
			else
			{
				// This is an unboxing cast, so the stored value must have the runtime type TKey
				// exactly; for example a long in the column fails when TKey is int.
				userId = (TKey)record[UserIdColumnName];
				return true;
			}
		}

		public virtual List<UserLoginInfo> SelectByUser(TIdentityUser user)
		{
			var records = ReadRowsByColumn(UserIdColumnName, user.Id);
			return records.Select(ToLoginInfo).ToList();
		}

		/// <summary>
		/// Private and not virtual, unlike the Materialize method in the claim table.
		/// </summary>
		private UserLoginInfo ToLoginInfo(DataRecord record)
		{
			if (record == null)
				return null;
			string loginProvider = (string)record[LoginProviderColumnName];
			string providerKey = (string)record[ProviderKeyColumnName];
			return new UserLoginInfo(loginProvider, providerKey);
		}
	}
}
