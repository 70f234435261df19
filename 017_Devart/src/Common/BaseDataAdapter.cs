/*
 * Fills DataTables from readers for an ADO.NET adapter and helps its subclasses with schema and
 * column names. FillTableFromCommand runs the select command, opening a closed connection itself,
 * and passes the reader to the overridable FillTableFromReader, which FillTable also reaches. Both
 * FillSchema overrides remove column length limits after the base schema is built. The static
 * helpers turn a MissingSchemaAction into an ignore flag and rename empty or duplicate column
 * names so each is unique without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
	public abstract class BaseDataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapter
	{

		internal int FillTable(DataTable table, IDataReader reader)
		{
			return FillTableFromReader(table, (DbDataReader)reader);
		}

		protected virtual int FillTableFromReader(DataTable table, DbDataReader reader)
		{
			return Fill(table, (IDataReader)reader);
		}


		public int FillTableFromCommand(DataTable table, int startRecord, int maxRecords)
		{
			CommandBehavior behavior = CommandBehavior.Default;

			BaseCommand command = (BaseCommand)base.SelectCommand;
			// A connection opened here belongs to the reader. CloseConnection makes closing the
			// reader close it, so the caller's closed connection ends up closed again.
			if (command.Connection != null && command.Connection.State == ConnectionState.Closed)
			{
				command.Connection.Open();
				behavior = CommandBehavior.CloseConnection;
			}

			DbDataReader reader;
			try
			{
				reader = command.ExecuteReader(behavior, startRecord, maxRecords);
			}
			catch
			{
				// If ExecuteReader throws, there is no reader to close the connection, so it is
				// closed here before rethrowing. A connection that was already open stays open.
				if (behavior == CommandBehavior.CloseConnection)
					command.Connection.Close();
				throw;
			}

			try
			{

				return FillTableFromReader(table, reader);

			}

			finally
			{
				// Closing in finally releases the reader, and with it any connection opened above,
				// even when filling throws.
				reader.Close();

			}
		}

		protected override DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType, string srcTable, IDataReader dataReader)
		{
			DataTable[] tables = base.FillSchema(dataSet, schemaType, srcTable, dataReader);
			UnlimitMaxLengths(tables);
			return tables;
		}

		protected override DataTable FillSchema(DataTable dataTable, SchemaType schemaType, IDataReader dataReader)
		{
			var tb = base.FillSchema(dataTable, schemaType, dataReader);
			UnlimitMaxLengths(new[] { dataTable });
			return tb;
		}

		/// <summary>
		/// MaxLength -1 means no length limit, so the DataColumn does not reject values longer than
		/// the size the schema reported.
		/// </summary>
		protected virtual void UnlimitMaxLengths(DataTable[] tables)
		{
			foreach (var table in tables)
				foreach (DataColumn col in table.Columns)
					col.MaxLength = -1;
		}


		/// <summary>
		/// Returns true when the missing column should be skipped and false when it should be
		/// added. Error throws, and any value not listed also gives false.
		/// </summary>
		protected static bool HandleMissingColumn(string columnName, string tableName, MissingSchemaAction action)
		{
			switch (action)
			{
				case MissingSchemaAction.Add:
				case MissingSchemaAction.AddWithKey:
					return false;
				case MissingSchemaAction.Error:
					throw new InvalidOperationException(string.Format("Missing the DataColumn {0} in the DataTable {1}.", columnName, tableName));
				case MissingSchemaAction.Ignore:
					return true;
			}
			return false;
		}

		protected static string[] ResolveColumnNames(ICollection<string> cols)
		{
			return ResolveColumnNames(cols, true);
		}

		/// <summary>
		/// Names are compared pairwise, ignoring case. For each name, the first later name that
		/// matches it is recorded, and each empty name is recorded at its own position. Each
		/// recorded slot then gets its base name plus the smallest counter not yet taken, and the
		/// new name joins the taken list. Example: Id, id and an empty name give Id, Id1, Column1;
		/// with makeEmptyOne false the second becomes id1 instead. The first occurrence of a
		/// non-empty name keeps its name.
		/// </summary>
		protected static string[] ResolveColumnNames(ICollection<string> cols, bool makeEmptyOne)
		{
			int colsCount = cols.Count;
			List<string> inputList = new List<string>(cols);
			string[] newCols = new string[colsCount];
			List<KeyValuePair<string, int>> conflictedCols = new List<KeyValuePair<string, int>>(colsCount / 2);
			for (int i = 0; i < colsCount; i++)
			{
				string col = inputList[i];
				newCols[i] = col;
				if (CommonUtils.IsNullOrEmpty(col))
				{
					conflictedCols.Add(new KeyValuePair<string, int>(col, i));
					continue;
				}
				for (int j = i + 1; j < colsCount; j++)
				{
					if (string.Compare(col, inputList[j], StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						string conflictName = (makeEmptyOne) ? col : inputList[j];
						conflictedCols.Add(new KeyValuePair<string, int>(conflictName, j));
						break;
					}
				}
			}
			foreach (var conflictedInfo in conflictedCols)
			{
				string conflictedOriginal = conflictedInfo.Key;
				string conflicted = conflictedOriginal;
				int tmp = 1;
				if (CommonUtils.IsNullOrEmpty(conflictedOriginal))
				{
					// Empty names start at Column1 and count upward, so a second empty name
					// becomes Column2 once Column1 is taken.
					conflictedOriginal = "Column";
					conflicted = "Column1";
					tmp = 2;
				}
				int position = conflictedInfo.Value;
				while ((Contains(inputList, conflicted)))
				{
					conflicted = conflictedOriginal + tmp;
					tmp++;
				}
				newCols[position] = conflicted;
				inputList.Add(conflicted);
			}
			return newCols;
		}
		/// <summary>
		/// Ignores case, the same comparison used to find the duplicates.
		/// </summary>
		private static bool Contains(ICollection<string> cols, string col)
		{
			foreach (var item in cols)
				if (string.Compare(col, item, StringComparison.InvariantCultureIgnoreCase) == 0)
					return true;
			return false;
		}
	}
}
