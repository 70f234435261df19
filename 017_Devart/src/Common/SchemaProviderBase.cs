/*
 * Answers GetSchema for a provider from its metadata XML. The XML lists the collections
 * (MetaDataCollections) with their restrictions and says how each one is filled: "DataTable"
 * copies a table of the XML, "SQLCommand" runs the given query on the connection with the
 * restrictions bound as parameters, and "PrepareCollection" asks the provider (GetSchema2).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Devart.Common
{
	internal abstract class SchemaProviderBase
	{
		private const string PopulationMechanism = "PopulationMechanism";
		private const string PopulationString = "PopulationString";
		private const string ParameterName = "ParameterName";

		private readonly DataSet metaData = new DataSet("MetaData");
		private readonly string providerName;
		private readonly string providerVersion;

		/// <summary>
		/// A null stream leaves the metadata empty, and every request then goes to GetSchema2.
		/// </summary>
		protected SchemaProviderBase(Stream metaDataStream, string providerName, string providerVersion)
		{
			this.providerName = providerName;
			this.providerVersion = providerVersion;
			if (metaDataStream != null)
			{
				using (metaDataStream)
					metaData.ReadXml(metaDataStream);
			}
		}

		protected string ProviderName
		{
			get { return providerName; }
		}

		protected string ProviderVersion
		{
			get { return providerVersion; }
		}

		/// <summary>
		/// Lists the collections.
		/// </summary>
		public DataTable GetSchema(DbConnection connection, InternalConnection internalConnection)
		{
			return GetSchema(connection, internalConnection, DbMetaDataCollectionNames.MetaDataCollections, null);
		}

		/// <summary>
		/// Returns one collection; names compare ignoring case. An unknown name or more restrictions
		/// than the collection takes throws ArgumentException.
		/// </summary>
		public DataTable GetSchema(DbConnection connection, InternalConnection internalConnection, string collectionName, string[] restrictions)
		{
			if (CommonUtils.IsNullOrEmpty(collectionName))
				collectionName = DbMetaDataCollectionNames.MetaDataCollections;

			DataTable collections = metaData.Tables[DbMetaDataCollectionNames.MetaDataCollections];
			if (collections == null)
				return GetSchema2(connection, internalConnection, collectionName, restrictions);

			DataRow collection = FindRow(collections, "CollectionName", collectionName);
			if (collection == null)
				throw new ArgumentException(string.Format(ErrorMessages.GetString("Schema_UndefinedCollection"), collectionName));
			collectionName = (string)collection["CollectionName"];

			int restrictionCount = Convert.ToInt32(collection["NumberOfRestrictions"]);
			if (restrictions != null && restrictions.Length > restrictionCount)
				throw new ArgumentException(string.Format(ErrorMessages.GetString("Schema_TooManyRestrictions"), collectionName, restrictionCount));

			DataTable result;
			string mechanism = collection[PopulationMechanism] as string;
			string population = collection[PopulationString] as string;
			if (string.Equals(mechanism, "DataTable", StringComparison.OrdinalIgnoreCase))
				result = CopyTable(metaData.Tables[population ?? collectionName]);
			else if (string.Equals(mechanism, "SQLCommand", StringComparison.OrdinalIgnoreCase))
				result = ExecuteQuery(connection, population, GetRestrictionParameters(collectionName), restrictions);
			else
				result = GetSchema2(connection, internalConnection, collectionName, restrictions);
			result.TableName = collectionName;
			return result;
		}

		/// <summary>
		/// Fills a collection the XML leaves to the provider. The base copies the XML table of that
		/// name.
		/// </summary>
		public virtual DataTable GetSchema2(DbConnection connection, InternalConnection internalConnection, string collectionName, string[] restrictions)
		{
			DataTable table = metaData.Tables[collectionName];
			if (table == null)
				throw new ArgumentException(string.Format(ErrorMessages.GetString("Schema_UndefinedCollection"), collectionName));
			return CopyTable(table);
		}

		private static DataRow FindRow(DataTable table, string column, string value)
		{
			foreach (DataRow row in table.Rows)
			{
				if (string.Equals(row[column] as string, value, StringComparison.OrdinalIgnoreCase))
					return row;
			}
			return null;
		}

		/// <summary>
		/// A copy without the population and parameter columns that only the provider reads.
		/// </summary>
		private static DataTable CopyTable(DataTable source)
		{
			DataTable table = source.Copy();
			foreach (string name in new string[] { PopulationMechanism, PopulationString, ParameterName })
			{
				if (table.Columns.Contains(name))
					table.Columns.Remove(name);
			}
			table.AcceptChanges();
			return table;
		}

		/// <summary>
		/// Parameter names of the collection's restrictions, by restriction number; null where a
		/// restriction is not bound.
		/// </summary>
		private string[] GetRestrictionParameters(string collectionName)
		{
			List<string> names = new List<string>();
			DataTable restrictionTable = metaData.Tables[DbMetaDataCollectionNames.Restrictions];
			if (restrictionTable != null)
			{
				DataView view = new DataView(restrictionTable);
				view.Sort = "RestrictionNumber";
				foreach (DataRowView row in view)
				{
					if (string.Equals(row["CollectionName"] as string, collectionName, StringComparison.OrdinalIgnoreCase))
					{
						string name = restrictionTable.Columns.Contains(ParameterName) ? row[ParameterName] as string : null;
						names.Add(CommonUtils.IsNullOrEmpty(name) ? null : name);
					}
				}
			}
			return names.ToArray();
		}

		/// <summary>
		/// Runs the collection query. A missing or empty restriction is bound as a database null,
		/// which the queries read as no filter.
		/// </summary>
		private static DataTable ExecuteQuery(DbConnection connection, string sql, string[] parameterNames, string[] restrictions)
		{
			CommonUtils.NotNull(connection, "connection");
			DataTable table = new DataTable();
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				for (int i = 0; i < parameterNames.Length; i++)
				{
					if (parameterNames[i] == null)
						continue;
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = parameterNames[i];
					parameter.DbType = DbType.String;
					string value = restrictions != null && i < restrictions.Length ? restrictions[i] : null;
					parameter.Value = CommonUtils.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
					command.Parameters.Add(parameter);
				}
				using (DbDataReader reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
					object[] values = new object[reader.FieldCount];
					while (reader.Read())
					{
						reader.GetValues(values);
						table.Rows.Add(values);
					}
				}
			}
			table.AcceptChanges();
			return table;
		}
	}
}
