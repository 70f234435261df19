using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Common.Web.Identity
{
	/// <summary>
	/// Stores ASP.NET Identity roles in the AspNetRoles table as Id and Name columns, leaving the
	/// SQL of insert, update, delete and row lookup to the AspNetTable base. Each operation gets
	/// its values as an array in its own column order, and rows read back become new TIdentityRole
	/// objects through Materialize. SelectNamesById builds its own SQL instead: an IN list of
	/// numbered parameters.
	/// </summary>
	public class RoleTable<TIdentityRole, TKey> : AspNetTable where TIdentityRole : IdentityRole<TKey>, new()
	{
		protected const string IdColumnName = "Id";
		protected const string NameColumnName = "Name";

		public RoleTable(DbDataSource dataSource) : base(dataSource)
		{ }

		protected override string TableName
		{
			get { return "AspNetRoles"; }
		}

		protected override List<string> GetIdentityColumns()
		{
			List<string> result = new List<string>();
			result.Add(IdColumnName);
			return result;
		}

		protected override List<string> GetInsertColumns()
		{
			List<string> result = new List<string>();
			result.Add(IdColumnName);
			result.Add(NameColumnName);
			return result;
		}

		protected override bool IsUpdatable
		{
			get { return true; }
		}

		public virtual int Insert(TIdentityRole role)
		{
			return ExecuteInsert(new object[] { role.Id, role.Name });
		}

		public virtual int Update(TIdentityRole role)
		{
			// Name comes first and Id last here, the reverse of the Id, Name order that Insert
			// uses.
			return ExecuteUpdate(new object[] { role.Name, role.Id });
		}

		public virtual int Delete(TIdentityRole role)
		{
			return ExecuteDelete(new object[] { role.Id });
		}

		public virtual TIdentityRole SelectByRoleId(TKey roleId)
		{
			var record = FindByIdentity(new object[] { roleId });
			return Materialize(record);
		}

		public virtual TIdentityRole SelectByRoleName(string roleName)
		{
			var record = FetchRowByColumn(NameColumnName, roleName);
			return Materialize(record);
		}

		protected virtual TIdentityRole Materialize(DataRecord record)
		{
			if (record == null)
				return default(TIdentityRole);
			var result = new TIdentityRole();
			// This is an unboxing cast, so the stored value must have exactly the type TKey; an
			// int key read back as a long throws InvalidCastException.
			result.Id = (TKey)record[IdColumnName];
			result.Name = (string)record[NameColumnName];
			return result;
		}

		public virtual List<string> SelectNamesById(List<TKey> roleIds)
		{
			if (roleIds.Count == 0)
				return new List<string>();
			// The capacity is only a size estimate: three ids reserve 256 + 3 * 128 = 640
			// characters.
			StringBuilder SQL = new StringBuilder(256 + 128 * roleIds.Count);
			SQL.Append("SELECT ");
			SQL.Append(DataSource.QuoteColumnName(NameColumnName));
			SQL.Append(" FROM ");
			SQL.Append(FullTableName);
			if (roleIds.Count > 0)
			{
				SQL.Append(" WHERE ");
				SQL.Append(DataSource.QuoteColumnName(IdColumnName));
				SQL.Append(" IN (");
				// For three ids the list reads p0, p1 and p2, each after
				// DataSource.ParameterPrefix, matching the order of the values that roleIds
				// supplies below.
				for (int i = 0; i < roleIds.Count; i++)
				{
					if (i > 0)
					{
						SQL.Append(", ");
					}
					SQL.Append(DataSource.ParameterPrefix);
					SQL.Append("p");
					SQL.Append(i.ToString(CultureInfo.InvariantCulture));
				}
				SQL.Append(")");
			}

			Dictionary<string, Type> nameMapping = new Dictionary<string, Type>(1, StringComparer.InvariantCultureIgnoreCase);
			nameMapping.Add(NameColumnName, typeof(string));

			List<DataRecord> records = DataSource.ExecuteReader(SQL.ToString(), roleIds.Cast<object>().ToList(), nameMapping);
			// Gives one name per returned row, in the reader's order, with null for a null record;
			// ids that match no row add nothing, so the result can be shorter than roleIds.
			return records.Select(x => x != null ? (string)x[NameColumnName] : null).ToList();
		}

		public List<TIdentityRole> SelectAll()
		{
			List<DataRecord> records = ReadAllRows();
			return records.Select(Materialize).ToList();
		}
	}
}
