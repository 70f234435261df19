/*
 * Runs SQL against a provider that the derived class chooses. Each call gets a new DbConnection
 * from CreateConnection, sets the stored connection string, opens it, runs one command and
 * disposes everything before returning. Parameter values are bound by position under the names p0,
 * p1, …, matching the placeholders AspNetTable writes after ParameterPrefix. Reader results are
 * fully buffered into a list of DataRecord objects, and each non-null field is converted using a
 * type from the caller's mapping. Derived classes also supply identifier quoting and can adjust
 * parameters through ProcessParameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Configuration;
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
	public abstract class DbDataSource
	{
		#region Constructor

		/// <summary>
		/// Uses the connection string named DefaultConnection in the application configuration,
		/// with no schema.
		/// </summary>
		protected DbDataSource()
			: this("name=DefaultConnection", null)
		{
		}

		protected DbDataSource(string nameOrConnectionString, string schemaName)
		{
			Guard.ThrowIfNullOrWhiteSpace(nameOrConnectionString, "nameOrConnectionString");
			this.ConnectionString = GetConnectionString(nameOrConnectionString);
			// A blank or whitespace schema means none. QuoteIfNeed is abstract and runs here,
			// before the derived constructor body, so its override must not rely on state that
			// body sets.
			SchemaName = String.IsNullOrWhiteSpace(schemaName) ? null : QuoteIfNeed(schemaName);
		}

		private static string GetConnectionString(string nameOrConnectionString)
		{
			// The "name=" prefix is matched case-insensitively. "Name=Main" looks up the
			// configured entry "Main", and that entry must exist. Any other text is used directly
			// as the connection string.
			if (nameOrConnectionString.ToLowerInvariant().StartsWith("name="))
			{
				string name = nameOrConnectionString.Substring("name=".Length);
				return ConfigurationManager.ConnectionStrings[name].ConnectionString;
			}
			return nameOrConnectionString;
		}

		#endregion Constructor

		public abstract DbConnection CreateConnection();

		/// <returns>Number of records affected.</returns>
		public int ExecuteNonQuery(string commandText, object[] parameterValues)
		{
			using (DbConnection conn = CreateConnection())
			{
				conn.ConnectionString = this.ConnectionString;
				conn.Open();
				using (DbCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = commandText;
					
					if (parameterValues != null)
						for (int i = 0; i < parameterValues.Length; i++)
						{
							DbParameter param = cmd.CreateParameter();
							// Names carry no prefix and follow array order, so parameterValues[2]
							// fills the placeholder ending in p2.
							param.ParameterName = "p" + i.ToString(CultureInfo.InvariantCulture);
							param.Value = parameterValues[i];
							// Runs after Value is set and before the parameter is added to the
							// command, so an override can adjust the parameter for a specific
							// provider.
							this.ProcessParameter(param);
							cmd.Parameters.Add(param);
						}

					return cmd.ExecuteNonQuery();
				}
			}
		}

		public DataRecord FetchRow(string commandText, Dictionary<string, Type> typeMapping)
		{
			return this.FetchRow(commandText, null, typeMapping);
		}

		public DataRecord FetchRow(string commandText, List<object> parameterValues, Dictionary<string, Type> typeMapping)
		{
			List<DataRecord> result = this.ExecuteReader(commandText, parameterValues, CommandBehavior.SingleRow, typeMapping);
			// Returns null when the query yields no rows. When there are several rows, only the
			// first is returned.
			if ((result == null) || (0 == result.Count))
				return null;
			return result[0];
		}
		
		public List<DataRecord> ExecuteReader(string commandText, Dictionary<string, Type> typeMapping)
		{
			return this.ExecuteReader(commandText, null, CommandBehavior.Default, typeMapping);
		}

		public List<DataRecord> ExecuteReader(string commandText, List<object> parameterValues, Dictionary<string, Type> typeMapping)
		{
			return this.ExecuteReader(commandText, parameterValues, CommandBehavior.Default, typeMapping);
		}

        public List<DataRecord> ExecuteReader(string commandText, List<object> parameterValues, CommandBehavior commandBehavior, Dictionary<string, Type> typeMapping)
        {
			Guard.ThrowIfNull(typeMapping, "typeMapping");

            using (DbConnection conn = CreateConnection())
			{
				conn.ConnectionString = this.ConnectionString;
				conn.Open();
				using (DbCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = commandText;

					if (parameterValues != null)
						for (int i = 0; i < parameterValues.Count; i++)
						{
							DbParameter param = cmd.CreateParameter();
							param.ParameterName = "p" + i.ToString(CultureInfo.InvariantCulture);
							param.Value = parameterValues[i];
							this.ProcessParameter(param);
							cmd.Parameters.Add(param);
						}

					using (DbDataReader reader = cmd.ExecuteReader(commandBehavior))
					{
						List<DataRecord> result = new List<DataRecord>();
						while (reader.Read())
						{
							// Checked on every row, so an empty result never reaches the check.
							// AspNetTable's AllColumns must cover every column that the SELECT
							// returns.
							if (reader.FieldCount != typeMapping.Count)
								throw new InvalidOperationException(
									string.Format("Unexpected {0} reader field count ({1} waiting).",
										reader.FieldCount, typeMapping.Count));

							Dictionary<string, object> resultDictionary = new Dictionary<string, object>();
							for (int i = 0; i < reader.FieldCount; i++)
							{
								string name = reader.GetName(i);
								object fieldValue = null;
								// DBNull becomes null without consulting the mapping. For a
								// non-null value, a reader column name missing from typeMapping
								// throws KeyNotFoundException.
								if (!reader.IsDBNull(i))
								{
									Type fieldType = typeMapping[name];
									fieldValue = this.GetFieldValue(reader, i, fieldType);
								}
								resultDictionary.Add(name, fieldValue);
							}
							DataRecord dataRecord = new DataRecord(resultDictionary);
							result.Add(dataRecord);
						}
						reader.Close();
						return result;
					}
				}
			}
		}

		/// <summary>
        /// Gets value from particular reader column converted to the particular type
        /// </summary>
        /// <param name="reader">A DataReader</param>
        /// <param name="i">A zero-based column ordinal.</param>
        /// <param name="type">A type of the column value</param>
        /// <returns>An object with the type that indicates the type of the column value.</returns>
        protected virtual object GetFieldValue(DbDataReader reader, int i, Type type)
		{
			// A null type returns the provider's own value. Type.GetTypeCode gives Object for Guid
			// and for nullable types such as DateTime?, so those skip the switch: Guid is read
			// with GetGuid, and nullables fall back to GetValue. An enum reports its underlying
			// code, so an Int32-based enum comes back as a plain int.
			if (type == null)
				return reader.GetValue(i);

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return reader.GetBoolean(i);
				case TypeCode.Byte:
					return reader.GetByte(i);
				case TypeCode.Char:
					return reader.GetChar(i);
				case TypeCode.DateTime:
					return reader.GetDateTime(i);
				case TypeCode.Decimal:
					return reader.GetDecimal(i);
				case TypeCode.Double:
					return reader.GetDouble(i);
				case TypeCode.Int16:
					return reader.GetInt16(i);
				case TypeCode.Int32:
					return reader.GetInt32(i);
				case TypeCode.Int64:
					return reader.GetInt64(i);
				case TypeCode.SByte:
					return (sbyte)reader.GetInt16(i);
				case TypeCode.Single:
					return reader.GetFloat(i);
				case TypeCode.String:
					return reader.GetString(i);
			}
			if (type == typeof(Guid))
			{
				return reader.GetGuid(i);
			}

			return reader.GetValue(i);
		}

		protected virtual void ProcessParameter(DbParameter parameter)
		{
		}

		#region Utility methods

		public string QuoteTableName(string unquotedTableName)
		{
			// SchemaName was already quoted in the constructor, so only the table part is quoted
			// here. Schema s and table T give s.T, each part after quoting.
			if (this.SchemaName == null)
				return this.QuoteIfNeed(unquotedTableName);
			else
				return this.SchemaName + "." + this.QuoteIfNeed(unquotedTableName);
		}

		public string QuoteColumnName(string unquotedColumnName)
		{
			return this.QuoteIfNeed(unquotedColumnName);
		}

		protected abstract string QuoteIfNeed(string name);

		#endregion

		#region Properties

		public string ConnectionString { get; private set; }

		public string SchemaName { get; private set; }

		#endregion

		#region Virtual methods

		/// <summary>
		/// The prefix written before pN in command texts. The DbParameter names themselves never
		/// include it.
		/// </summary>
		public virtual string ParameterPrefix { get { return ":"; } }

		/// <summary>
		/// A derived source can override this to return a different factory. The default passes
		/// this data source to the factory.
		/// </summary>
		public virtual ITableFactory<TIdentityUser, TIdentityRole, TKey> CreateTableFactory<TIdentityUser, TIdentityRole, TKey>()
			where TIdentityUser : IdentityUser<TKey>, new()
			where TIdentityRole : IdentityRole<TKey>, new()
		{
			return new TableFactory<TIdentityUser, TIdentityRole, TKey>(this);
		}
		#endregion
	}
}
