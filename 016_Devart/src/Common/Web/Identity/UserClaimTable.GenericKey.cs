/*
 * Table wrapper for user claims that maps rows of type, value and user id to Claim objects. A
 * row's identity is made of all three columns, so deleting a claim matches on its type, its value
 * and its owner together. Rows can only be inserted, deleted or read by user, never updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Devart.Common.Web.Identity
{
	public class UserClaimTable<TIdentityUser, TKey> : AspNetTable where TIdentityUser : IdentityUser<TKey>, new()
	{
		protected const string IdColumnName = "Id";
		protected const string ClaimTypeColumnName = "ClaimType";
		protected const string ClaimValueColumnName = "ClaimValue";
		protected const string UserIdColumnName = "UserId";

		public UserClaimTable(DbDataSource dataSource) : base(dataSource)
		{ }

		protected override string TableName
		{
			get { return "AspNetUserClaims"; }
		}

		/// <summary>
		/// This column set is what ExecuteDelete matches against, in the same order as the values
		/// that Delete passes.
		/// </summary>
		protected override List<string> GetIdentityColumns()
		{
			List<string> result = new List<string>();
			result.Add(ClaimTypeColumnName);
			result.Add(ClaimValueColumnName);
			result.Add(UserIdColumnName);
			return result;
		}

		/// <summary>
		/// The order must match the value array built in Insert: type, value, user id.
		/// </summary>
		protected override List<string> GetInsertColumns()
		{
			List<string> result = new List<string>();
			result.Add(ClaimTypeColumnName);
			result.Add(ClaimValueColumnName);
			result.Add(UserIdColumnName);
			return result;
		}

		protected override Dictionary<string, Type> GetColumnMapping()
		{
			Dictionary<string, Type> result = base.GetColumnMapping();
			// Id is in neither the insert nor the identity columns; its mapping entry is set to
			// null on top of the base mapping.
			result[IdColumnName] = null;
			return result;
		}

		protected override bool IsUpdatable
		{
			get { return false; }
		}

		public virtual int Insert(TIdentityUser user, Claim claim)
		{
			return ExecuteInsert(new object[] { claim.Type, claim.Value, user.Id });
		}

		public virtual int Delete(TIdentityUser user, Claim claim)
		{
			return ExecuteDelete(new object[] { claim.Type, claim.Value, user.Id });
		}

		public virtual List<Claim> SelectByUser(TIdentityUser user)
		{
			// Yields one Claim for each stored row of the user, in the order the rows are read.
			var records = ReadRowsByColumn(UserIdColumnName, user.Id);
			return records.Select(Materialize).ToList();
		}

		protected virtual Claim Materialize(DataRecord record)
		{
			// A null record gives a null claim, and Select keeps that entry in the list.
			if (record == null)
				return null;
			string claimType = (string)record[ClaimTypeColumnName];
			string claimValue = (string)record[ClaimValueColumnName];
			return new Claim(claimType, claimValue);
		}
	}
}
