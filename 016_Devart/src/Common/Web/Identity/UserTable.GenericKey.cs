/*
 * Table wrapper for the user rows, mapping twelve columns one to one onto the user's fields. Only
 * Id is the identity column, so update, delete and lookup by id all go through it. Insert and
 * Update each build a positional value array, and that array must follow the column lists defined
 * here. Reads go through Materialize, which turns one record into a new user instance, and it
 * yields null when there is no record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Web.Identity
{
	public class UserTable<TIdentityUser, TKey> : AspNetTable where TIdentityUser : IdentityUser<TKey>, new()
	{
		protected const string IdColumnName = "Id";
		protected const string UserNameColumnName = "UserName";
		protected const string PasswordHashColumnName = "PasswordHash";
		protected const string SecurityStampColumnName = "SecurityStamp";
		protected const string EmailColumnName = "Email";
		protected const string EmailConfirmedColumnName = "EmailConfirmed";
		protected const string PhoneNumberColumnName = "PhoneNumber";
		protected const string PhoneNumberConfirmedColumnName = "PhoneNumberConfirmed";
		protected const string TwoFactorEnabledColumnName = "TwoFactorEnabled";
		protected const string LockoutEndDateUtcColumnName = "LockoutEndDateUtc";
		protected const string LockoutEnabledColumnName = "LockoutEnabled";
		protected const string AccessFailedCountColumnName = "AccessFailedCount";

		public UserTable(DbDataSource dataSource) : base(dataSource)
		{ }

		protected override string TableName
		{
			get { return "AspNetUsers"; }
		}

		/// <summary>
		/// Id alone identifies a row; Delete and SelectByUserId pass just that single value.
		/// </summary>
		protected override List<string> GetIdentityColumns()
		{
			List<string> result = new List<string>();
			result.Add(IdColumnName);
			return result;
		}

		/// <summary>
		/// Twelve columns, in the exact order of the values in Insert; adding a column means
		/// changing both places.
		/// </summary>
		protected override List<string> GetInsertColumns()
		{
			List<string> result = new List<string>();
			result.Add(IdColumnName);
			result.Add(UserNameColumnName);
			result.Add(PasswordHashColumnName);
			result.Add(SecurityStampColumnName);
			result.Add(EmailColumnName);
			result.Add(EmailConfirmedColumnName);
			result.Add(PhoneNumberColumnName);
			result.Add(PhoneNumberConfirmedColumnName);
			result.Add(TwoFactorEnabledColumnName);
			result.Add(LockoutEndDateUtcColumnName);
			result.Add(LockoutEnabledColumnName);
			result.Add(AccessFailedCountColumnName);
			return result;
		}

		/// <summary>
		/// Declares the non-string column types; Materialize unboxes these values directly, so each
		/// stored value must come back as exactly bool, DateTime or int.
		/// </summary>
		protected override Dictionary<string, Type> GetColumnMapping()
		{
			Dictionary<string, Type> result = base.GetColumnMapping();
			result[EmailConfirmedColumnName] = typeof(bool);
			result[PhoneNumberConfirmedColumnName] = typeof(bool);
			result[TwoFactorEnabledColumnName] = typeof(bool);
			result[LockoutEndDateUtcColumnName] = typeof(DateTime);
			result[LockoutEnabledColumnName] = typeof(bool);
			result[AccessFailedCountColumnName] = typeof(int);
			return result;
		}

		protected override bool IsUpdatable
		{
			get { return true; }
		}

		public virtual int Insert(TIdentityUser user)
		{
			return ExecuteInsert(new object[] { user.Id, user.UserName, user.PasswordHash, user.SecurityStamp, user.Email,
				user.EmailConfirmed, user.PhoneNumber, user.PhoneNumberConfirmed, user.TwoFactorEnabled,
				user.LockoutEndDateUtc, user.LockoutEnabled, user.AccessFailedCount });
		}

		public virtual int Update(TIdentityUser user)
		{
			// Id goes last here, after the other eleven values in insert order, whereas Insert
			// puts it first; the match against the identity column depends on this position.
			return ExecuteUpdate(new object[] { user.UserName, user.PasswordHash, user.SecurityStamp, user.Email,
				user.EmailConfirmed, user.PhoneNumber, user.PhoneNumberConfirmed, user.TwoFactorEnabled,
				user.LockoutEndDateUtc, user.LockoutEnabled, user.AccessFailedCount, user.Id });
		}

		public virtual int Delete(TIdentityUser user)
		{
			return ExecuteDelete(new object[] { user.Id });
		}

		public virtual TIdentityUser SelectByUserId(TKey userId)
		{
			DataRecord record = FindByIdentity(new object[] { userId });
			return Materialize(record);
		}

		public virtual TIdentityUser SelectByUserName(string userName)
		{
			// A single row is fetched, so if several rows share a user name, only one of them is
			// returned.
			DataRecord record = FetchRowByColumn(UserNameColumnName, userName);
			return Materialize(record);
		}

		public virtual TIdentityUser SelectByEmail(string email)
		{
			DataRecord record = FetchRowByColumn(EmailColumnName, email);
			return Materialize(record);
		}

		/// <summary>
		/// Not virtual, unlike the other select methods; null records would become null users in
		/// the list.
		/// </summary>
		public List<TIdentityUser> SelectAll()
		{
			List<DataRecord> records = ReadAllRows();
			return records.Select(Materialize).ToList();
		}

		protected virtual TIdentityUser Materialize(DataRecord record)
		{
			// A missing record gives default(TIdentityUser), which is null because the constraint
			// makes the type a class.
			if (record == null)
				return default(TIdentityUser);
			var result = new TIdentityUser();
			result.Id = (TKey)record[IdColumnName];
			result.UserName = (string)record[UserNameColumnName];
			result.PasswordHash = (string)record[PasswordHashColumnName];
			result.SecurityStamp = (string)record[SecurityStampColumnName];
			result.Email = (string)record[EmailColumnName];
			result.EmailConfirmed = (bool)record[EmailConfirmedColumnName];
			result.PhoneNumber = (string)record[PhoneNumberColumnName];
			result.PhoneNumberConfirmed = (bool)record[PhoneNumberConfirmedColumnName];
			result.TwoFactorEnabled = (bool)record[TwoFactorEnabledColumnName];
			// A null lockout end date is skipped, so the field keeps whatever value the
			// parameterless constructor gave it.
			if (record[LockoutEndDateUtcColumnName] != null)
				result.LockoutEndDateUtc = (DateTime)record[LockoutEndDateUtcColumnName];
			result.LockoutEnabled = (bool)record[LockoutEnabledColumnName];
			result.AccessFailedCount = (int)record[AccessFailedCountColumnName];
			return result;
		}
	}
}
