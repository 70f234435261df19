/*
 * Answers Visual Studio data-object enumeration requests for DB2. EnumerateObjects maps a
 * requested type name to a schema collection and a restriction array, filling a missing schema
 * with the session's current schema. It then calls GetSchema and reshapes some results by
 * filtering rows, adding a Direction column or taking distinct projections. The provider
 * connection stays locked for the whole call and is unlocked in finally. An empty type name
 * returns a single root row built from the connection string.
 */
namespace Devart.Data.DB2.Vs.DDEX
{
	using System;
	using System.Data;
	using Microsoft.VisualStudio.Data;
	using Microsoft.VisualStudio.Data.AdoDotNet;

	internal class DB2DataObjectEnumerator : DataObjectEnumerator
	{
		/// <summary>
		/// This title also appears on the message boxes of the data view command handler.
		/// </summary>
		internal const string MessageTitle = "dotConnect for DB2";

		public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictionsObj,
		string sort, object[] parameters)
		{
			if (typeName == null)
				throw new ArgumentNullException("typeName");

			// The lock is released in the finally block however the method exits, including when
			// an exception is thrown.
			DB2Connection conn = Connection.GetLockedProviderObject() as DB2Connection;
			try
			{
				// The connection must be open before the schema queries and GetCurrentSchema run
				// their commands on it.
				if (conn.State != ConnectionState.Open)
					Connection.ConnectionSupport.Open(true);

				// special case for EnumerateObjects("")
				if (typeName.Equals("",
				StringComparison.InvariantCultureIgnoreCase))
					return GetRootValues(conn);

				// If no branch matches, this stays null and the method throws instead.
				string collectionName = null;

				if (typeName.Equals("Table",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "Tables";
					// Restrictions are catalog, schema, name pattern and table type. "%" matches
					// every name. The schema comes from the caller's first element, or from the
					// current schema when that is null. This requires restrictionsObj to hold at
					// least one element.
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) :DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), "%", "TABLE" };
				}
				else if (typeName.Equals("View",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "Tables";
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), "%", "VIEW" };
				}
				else if (typeName.Equals("Column",
				StringComparison.InvariantCultureIgnoreCase) ||
				typeName.Equals("ViewColumn",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "Columns";
					// The third restriction is the table name from the caller's second element.
					// The null column restriction leaves every column in.
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), DB2Utils.QuoteIfNeed((string)restrictionsObj[1]), null };
				}
				else if (typeName.Equals("StoredProcedure",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "Procedures";
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), "%", null };
				}
				else if (typeName.Equals("StoredFunction",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "Functions";
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), "%", null };
				}
				else if (typeName.Equals("StoredProcedureParameter",
				StringComparison.InvariantCultureIgnoreCase) ||
				typeName.Equals("StoredProcedureColumn",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "ProcedureParameters";
					// The third restriction names the procedure, and "%" takes all of its
					// parameters. Rows are split by COLUMN_TYPE further down.
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), DB2Utils.QuoteIfNeed((string)restrictionsObj[1]), "%" };
				}
				else if (typeName.Equals("StoredFunctionParameter",
				StringComparison.InvariantCultureIgnoreCase) ||
				typeName.Equals("FunctionColumn",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "FunctionParameters";
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) : DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), DB2Utils.QuoteIfNeed((string)restrictionsObj[1]), "%" };
				}
				else if (typeName.Equals("Index",
				StringComparison.InvariantCultureIgnoreCase) ||
				typeName.Equals("IndexColumn",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "PrimaryKeys";
					// Only three restrictions are passed, and the table name from the second
					// element is used as given, without QuoteIfNeed.
					restrictionsObj = new string[] { conn.Database,
					restrictionsObj[0] == null ? DB2Utils.QuoteIfNeed(GetCurrentSchema()) :DB2Utils.QuoteIfNeed((string)restrictionsObj[0]), (string)restrictionsObj[1] };
				}
				else if (typeName.Equals("ForeignKeyColumn",
				StringComparison.InvariantCultureIgnoreCase) ||
				typeName.Equals("ForeignKey",
				StringComparison.InvariantCultureIgnoreCase))
				{
					collectionName = "ForeignKeys";
					// The first three positions stay null, followed by the catalog, schema and
					// table name. Length checks and "as string" let missing or non-string elements
					// fall back to the current schema or to null.
					restrictionsObj = new string[] { null, null, null, conn.Database,
					restrictionsObj.Length > 0 && (restrictionsObj[0] as string) != null ? DB2Utils.QuoteIfNeed((string)restrictionsObj[0]) :
					DB2Utils.QuoteIfNeed(GetCurrentSchema()), restrictionsObj.Length > 1 && (restrictionsObj[1] as string) != null ? DB2Utils.QuoteIfNeed((string)restrictionsObj[1]) : null
					};
				}
				else
					throw new Exception("Required enumeration is not supported.");

				DataTable table = null;
				switch (collectionName)
				{
					case "Functions":
						table = conn.GetSchema(collectionName, ArrayObj2String(restrictionsObj));
						foreach (DataRow row in table.Rows)
							row["FUNCTION_CATALOG"] = conn.Database;
						break;
					case "ProcedureParameters":
						{
							table = conn.GetSchema(collectionName, ArrayObj2String(restrictionsObj));
							bool isParamRequest = (typeName.Equals("StoredProcedureParameter", StringComparison.InvariantCultureIgnoreCase));
							if (isParamRequest)
							{
								// Keeps COLUMN_TYPE 1, 2 and 4 and derives Direction from them: 4
								// gives OUT, 2 gives INOUT, and 1 gives IN.
								DB2Utils.FilterTable(ref table, "COLUMN_TYPE = 1 OR COLUMN_TYPE = 2 OR COLUMN_TYPE = 4");

								table.Columns.Add("Direction", typeof(string));
								foreach (DataRow row in table.Rows)
								{
									Int32 val = Convert.ToInt32(row["COLUMN_TYPE"]);
									row["Direction"] = val == 4 ? "OUT" : val == 2 ? "INOUT" : "IN";
								}
							}
							else if (typeName.Equals("StoredProcedureColumn",
							StringComparison.InvariantCultureIgnoreCase))
								DB2Utils.FilterTable(ref table,
								"COLUMN_TYPE = 0");
						}
						break;
					case "FunctionParameters":
						{
							table = conn.GetSchema(collectionName, ArrayObj2String(restrictionsObj));
							bool isParamRequest = (typeName.Equals("StoredFunctionParameter", StringComparison.InvariantCultureIgnoreCase));

							if (isParamRequest)
							{
								// Same split as for procedures: a row with COLUMN_TYPE 4 gets
								// "OUT".
								DB2Utils.FilterTable(ref table, "COLUMN_TYPE = 1 OR COLUMN_TYPE = 2 OR COLUMN_TYPE = 4");

								table.Columns.Add("Direction", typeof(string));
								foreach (DataRow row in table.Rows)
								{
									Int32 val = Convert.ToInt32(row["COLUMN_TYPE"]);
									row["Direction"] = val == 4 ? "OUT" : val == 2 ? "INOUT" : "IN";
								}
							}
							else if (typeName.Equals("FunctionColumn",
							StringComparison.InvariantCultureIgnoreCase))
								DB2Utils.FilterTable(ref table,
								"COLUMN_TYPE = 0");
						}
						break;
					case "PrimaryKeys":
						table = conn.GetSchema(collectionName, ArrayObj2String(restrictionsObj));

						if (typeName.Equals("Index", StringComparison.InvariantCultureIgnoreCase))
						{
							// The distinct projection collapses rows that share schema, table and
							// key name. Two rows for key PK1 on table T, for example, become one.
							// IsUnique and IsPrimary are then set to true on every row, since only
							// primary keys are read.
							table = table.DefaultView.ToTable(true, new string[] { "TABLE_SCHEMA", "TABLE_NAME", "PK_NAME" });
							table.Columns.Add("IsUnique", typeof(bool));
							table.Columns.Add("IsPrimary", typeof(bool));
							foreach (DataRow row in table.Rows)
							{
								row["IsUnique"] = true;
								row["IsPrimary"] = true;
							}
						}
						break;

					case "ForeignKeys":
						table = conn.GetSchema(collectionName, ArrayObj2String(restrictionsObj));
						// ForeignKey returns one distinct row per key and table pair, while
						// ForeignKeyColumn returns the full table.
						if (typeName.Equals("ForeignKey", StringComparison.InvariantCultureIgnoreCase))
							table = table.DefaultView.ToTable(true, new string[] {
"FK_NAME", "FKTABLE_SCHEMA", "FKTABLE_NAME", "PKTABLE_SCHEMA", "PKTABLE_NAME" });
						break;
					default:
						{
							table = conn.GetSchema(collectionName,
							ArrayObj2String(restrictionsObj));
							break;
						}
				}

				return new AdoDotNetDataTableReader(table);
			}
			finally
			{
				Connection.UnlockProviderObject();
			}
		}

		private DataReader GetRootValues(DB2Connection conn)
		{
			// Builds a one-row table of Server, Database and Schema.
			DataTable rootColumns = new System.Data.DataTable(
			"RootColumns");
			rootColumns.Columns.Add("Server", typeof(string));
			rootColumns.Columns.Add("Database", typeof(string));
			rootColumns.Columns.Add("Schema", typeof(string));

			DB2ConnectionStringBuilder csb =
			new DB2ConnectionStringBuilder(conn.ConnectionString);

			DataRow row = rootColumns.NewRow();
			row["Server"] = csb.Server;
			// A quoted database name is unquoted, and an unquoted one is upper-cased: sample
			// becomes SAMPLE.
			row["Database"] = DB2Utils.IsQuoted(csb.Database) ? DB2Utils.UnQuoteName(csb.Database) : csb.Database.ToUpper();

			string currentSchema = csb.CurrentSchema;
			// With no CurrentSchema in the connection string, the upper-cased UserID is used as
			// the schema.
			if (currentSchema == null || currentSchema == "")
				row["Schema"] = csb.UserID.ToUpper();
			else
				row["Schema"] = DB2Utils.IsQuoted(currentSchema) ? DB2Utils.UnQuoteName(currentSchema) : currentSchema.ToUpper();

			rootColumns.Rows.Add(row);

			return new AdoDotNetDataTableReader(rootColumns);
		}

		/// <summary>
		/// Keeps the array length. Null and DBNull entries stay null, and any other entry is cast
		/// to string, which throws for non-string values.
		/// </summary>
		private string[] ArrayObj2String(object[] objs)
		{
			string[] res = new string[objs.Length];
			for (int i = 0; i < objs.Length; ++i)
			{
				if ((objs[i] != null) && (objs[i] != System.DBNull.Value))
				{
					res[i] = (string)objs[i];
				}
			}
			return res;
		}

		private string GetCurrentSchema()
		{
			DB2Connection conn = Connection.GetLockedProviderObject() as
			DB2Connection;
			string result = null;
			try
			{
				// SYSIBM.SYSDUMMY1 supplies a single row, so ExecuteScalar returns the CURRENT
				// SCHEMA register. TrimEnd drops trailing blanks, and a null result becomes an
				// empty string through Convert.ToString.
				using (DB2Command cmd = new DB2Command("SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1", conn))
				{
					result = Convert.ToString(cmd.ExecuteScalar()).TrimEnd();
				}
			}
			finally
			{
				Connection.UnlockProviderObject();
			}
			return result;
		}
	}
}
