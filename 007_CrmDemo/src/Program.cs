/*
 * Starts the CRM demo: creates the typed data set, fills every table through the table's own
 * SELECT command, prints the rows, and writes the changes back through each table's own INSERT,
 * UPDATE and DELETE commands. The connection string is the crm_demoConnectionString setting.
 */
using System;
using System.Data;
using Devart.Data.DB2;

namespace CrmDemo
{
	internal static class Program
	{
		private static void Main()
		{
			CrmDemoDataSet dataSet = new CrmDemoDataSet();
			Fill(dataSet);
			foreach (DataTable table in dataSet.Tables)
			{
				Console.WriteLine(table.TableName + ": " + table.Rows.Count + " rows");
				foreach (DataRow row in table.Rows)
					Console.WriteLine("  " + string.Join(", ", row.ItemArray));
			}
			Console.WriteLine(Update(dataSet) + " rows written");
		}

		/// <summary>
		/// Opens every table: each runs its own SELECT on its own connection.
		/// </summary>
		internal static void Fill(CrmDemoDataSet dataSet)
		{
			foreach (DB2DataTable table in dataSet.Tables)
				table.Open();
		}

		/// <summary>
		/// Writes the changed rows of every table back, parents before children (the data set's
		/// tables are in that order), and returns the number of rows written.
		/// </summary>
		internal static int Update(CrmDemoDataSet dataSet)
		{
			int count = 0;
			foreach (DB2DataTable table in dataSet.Tables)
				count += table.Update();
			return count;
		}
	}
}
