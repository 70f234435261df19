/*
 * Base class for data access to one database table. A derived class supplies the table name and
 * its column lists, and the constructor turns them into quoted names, a column-to-type map and
 * prebuilt INSERT, UPDATE and DELETE texts. Derived code then calls the protected Execute and
 * fetch helpers with values in column-list order. Every command names its parameters p0, p1, …
 * after DataSource.ParameterPrefix, and DbDataSource binds the values by those names in array
 * order. SELECT texts are built on each call from a column-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;

namespace Devart.Common.Web.Identity
{
    public abstract class AspNetTable
    {
        /// <summary>
        /// The unquoted table name. It is read from the base constructor, so an override must not
        /// depend on fields set in the derived constructor body.
        /// </summary>
        protected abstract string TableName { get; }

        #region Properties

        public string FullTableName { get; private set; }

		protected DbDataSource DataSource { get; private set; }

		/// <summary>
		/// Key columns that form every WHERE clause of UPDATE and DELETE and the lookup in
		/// FindByIdentity. Their order fixes the order in which callers pass key values.
		/// </summary>
		public List<string> IdentityColumns { get; private set; }

		public List<string> InsertColumns { get; private set; }

		/// <summary>
		/// Null when IsUpdatable is false, because the constructor then skips GetUpdateColumns.
		/// </summary>
		public List<string> UpdateColumns { get; private set; }
        
        public List<string> AllColumns { get; private set; }
        
        /// <summary>
        /// Maps column names, matched case-insensitively, to expected CLR types.
        /// DbDataSource.ExecuteReader requires its count to equal the field count of each returned
        /// row, and uses it to choose how each non-null value is read.
        /// </summary>
        public Dictionary<string, Type> ColumnMapping { get; private set; }
        
        public string InsertCommandText { get; private set; }
        
        public string UpdateCommandText { get; private set; }
        
        public string DeleteCommandText { get; private set; }
        
        #endregion Properties

        #region Abstract methods

        protected abstract List<string> GetIdentityColumns();

		protected abstract List<string> GetInsertColumns();

		/// <summary>
		/// By default keeps the InsertColumns that are not identity columns, in insert order. For
		/// InsertColumns [Id, Name, Email] and IdentityColumns [Id] it yields [Name, Email]. The
		/// match uses List.Contains, which is ordinal and case-sensitive.
		/// </summary>
		protected virtual List<string> GetUpdateColumns()
		{
			return InsertColumns.Where(x => IsUpdateColumn(x)).ToList();
		}

		/// <summary>
		/// By default copies InsertColumns. Override it when SELECT * returns columns that are
		/// never inserted; otherwise the field-count check in ExecuteReader throws.
		/// </summary>
		protected virtual List<string> GetAllColumns()
		{
			return InsertColumns.ToList();
		}

		protected abstract bool IsUpdatable { get; }

		#endregion

		#region Constructor

		/// <summary>
		/// Each step reads what earlier steps set. The default update columns use InsertColumns and
		/// IdentityColumns, the mapping uses AllColumns, and the command builders use all the
		/// lists, so reordering these lines would pass nulls. The abstract and virtual members run
		/// before the derived constructor body, so overrides can rely only on field initializers
		/// and the data source.
		/// </summary>
		protected AspNetTable(DbDataSource dataSource)
        {
			this.DataSource = dataSource;

			this.FullTableName = dataSource.QuoteTableName(this.TableName);
			this.IdentityColumns = GetIdentityColumns();
			this.InsertColumns = GetInsertColumns();
			if (this.IsUpdatable)
				this.UpdateColumns = GetUpdateColumns();
			this.AllColumns = GetAllColumns();
			this.ColumnMapping = this.GetColumnMapping();

			this.InsertCommandText = CreateInsertCommandText();
			if (this.IsUpdatable)
				this.UpdateCommandText = CreateUpdateCommandText();
			this.DeleteCommandText = CreateDeleteCommandText();
        }
        
        #endregion Constructor

        #region Private methods
        
		/// <summary>
		/// Override this method to tune ColumnMapping dictionary.
		/// </summary>
        protected virtual Dictionary<string, Type> GetColumnMapping()
        {
            // Add throws ArgumentException when AllColumns holds the same name twice, including
            // names that differ only in case. Every type starts as null, which makes GetFieldValue
            // return the provider's value unconverted.
            Dictionary<string, Type> columnMapping = new Dictionary<string, Type>(this.AllColumns.Count, StringComparer.InvariantCultureIgnoreCase);
            foreach (string columnName in this.AllColumns)
            {
                columnMapping.Add(columnName, null);
            }
            return columnMapping;
        }

        protected virtual string CreateInsertCommandText()
        {
            StringBuilder stringBuilder = new StringBuilder(256);

            stringBuilder.Append("INSERT INTO ");
            stringBuilder.Append(this.FullTableName);
            stringBuilder.Append(" (");
            for (int i = 0; i < this.InsertColumns.Count; i++)
            {
                if (i > 0)
                    stringBuilder.Append(", ");
                string column = this.InsertColumns[i];
                stringBuilder.Append(this.DataSource.QuoteColumnName(column));
            }
            stringBuilder.Append(") VALUES (");
            // Placeholders are numbered by position, so value i given to ExecuteInsert binds to
            // InsertColumns[i]. With prefix ':' and columns [Id, Name], the text ends VALUES (:p0,
            // :p1).
            for (int i = 0; i < this.InsertColumns.Count; i++)
            {
                if (i > 0)
                    stringBuilder.Append(", ");
                stringBuilder.Append(DataSource.ParameterPrefix);
                stringBuilder.Append("p");
                stringBuilder.Append(i.ToString(CultureInfo.InvariantCulture));
            }
            stringBuilder.Append(")");

            return stringBuilder.ToString();
        }

        protected virtual string CreateUpdateCommandText()
        {
            StringBuilder stringBuilder = new StringBuilder(256);

            stringBuilder.Append("UPDATE ");
            stringBuilder.Append(this.FullTableName);
            stringBuilder.Append(" SET ");
            // One counter runs on across both loops, so key parameters follow the SET parameters.
            // With UpdateColumns [Name, Email] and IdentityColumns [Id], the text (before quoting)
            // is SET Name = :p0, Email = :p1 WHERE Id = :p2, so ExecuteUpdate takes (name, email,
            // id).
            int paramCounter = 0;
            for (int i = 0; i < this.UpdateColumns.Count; i++)
            {
                if (i > 0)
                    stringBuilder.Append(", ");
                string column = this.UpdateColumns[i];
                stringBuilder.Append(this.DataSource.QuoteColumnName(column));
                stringBuilder.Append(" = ");
                stringBuilder.Append(DataSource.ParameterPrefix);
                stringBuilder.Append("p");
                stringBuilder.Append(paramCounter.ToString(CultureInfo.InvariantCulture));

                paramCounter++;
            }
            stringBuilder.Append(" WHERE ");
            for (int i = 0; i < this.IdentityColumns.Count; i++)
            {
                if (i > 0)
                    stringBuilder.Append(" AND ");
                string column = this.IdentityColumns[i];
                stringBuilder.Append(this.DataSource.QuoteColumnName(column));
                stringBuilder.Append(" = ");
                stringBuilder.Append(this.DataSource.ParameterPrefix);
                stringBuilder.Append("p");
                stringBuilder.Append(paramCounter.ToString(CultureInfo.InvariantCulture));

                paramCounter++;
            }

            return stringBuilder.ToString();
        }

        protected virtual string CreateDeleteCommandText()
        {
            StringBuilder stringBuilder = new StringBuilder(128);

            stringBuilder.Append("DELETE FROM ");
            stringBuilder.Append(this.FullTableName);
            stringBuilder.Append(" WHERE ");
            // Unlike UPDATE, key placeholders here start at p0, so ExecuteDelete takes only the
            // key values, in IdentityColumns order.
            for (int i = 0; i < this.IdentityColumns.Count; i++)
            {
                if (i > 0)
                    stringBuilder.Append(" AND ");
                string column = this.IdentityColumns[i];
                stringBuilder.Append(this.DataSource.QuoteColumnName(column));
                stringBuilder.Append(" = ");
                stringBuilder.Append(DataSource.ParameterPrefix);
                stringBuilder.Append("p");
                stringBuilder.Append(i.ToString(CultureInfo.InvariantCulture));
            }

            return stringBuilder.ToString();
        }

		#endregion Private methods

		#region Utility methods

		protected int ExecuteInsert(params object[] parameterValues)
        {
            // The count check rejects a mismatched call before any connection opens. It cannot
            // catch values passed in the wrong order.
            if (parameterValues.Length != this.InsertColumns.Count)
                throw new InvalidOperationException();
            
			return this.DataSource.ExecuteNonQuery(this.InsertCommandText, parameterValues);
        }

        protected int ExecuteUpdate(params object[] parameterValues)
        {
            // UpdateColumns and UpdateCommandText are null for a table that is not updatable, so
            // this check must come before they are read.
            if (!this.IsUpdatable)
                throw new InvalidOperationException("The table is not updatable.");

			int length = this.UpdateColumns.Count + this.IdentityColumns.Count;
            if (parameterValues.Length != length)
                throw new InvalidOperationException();

			return this.DataSource.ExecuteNonQuery(this.UpdateCommandText, parameterValues);
        }

        protected int ExecuteDelete(params object[] parameterValues)
        {
            if (parameterValues.Length != this.IdentityColumns.Count)
                throw new InvalidOperationException();

			return this.DataSource.ExecuteNonQuery(this.DeleteCommandText, parameterValues);
        }

		/// <summary>
		/// Pairs the key values with IdentityColumns by position. Returns null when no row matches,
		/// as FetchRow does on an empty result.
		/// </summary>
		protected DataRecord FindByIdentity(params object[] identityValues)
		{
			if (identityValues.Length != this.IdentityColumns.Count)
				throw new InvalidOperationException();

			Dictionary<string, object> selectRowParameters = new Dictionary<string, object>();
			for (int i = 0; i < this.IdentityColumns.Count; i++)
			{
				string columnName = this.IdentityColumns[i];
				object columnValue = identityValues[i];
				selectRowParameters.Add(columnName, columnValue);
			}

			return this.FetchRowByColumns(selectRowParameters);
		}

		protected DataRecord FetchRowByColumn(string columnName, object columnValue)
		{
			Dictionary<string, object> selectRowParameters = new Dictionary<string, object>();
			selectRowParameters.Add(columnName, columnValue);

			return this.FetchRowByColumns(selectRowParameters);
		}

		protected DataRecord FetchRowByColumns(Dictionary<string, object> parameterNameValues)
		{
			List<object> selectParameterValues;
			string commandText = this.CreateSelectCommand(parameterNameValues, out selectParameterValues);

			// FetchRow runs the query with CommandBehavior.SingleRow and returns only the first
			// record, or null when there is none.
			return DataSource.FetchRow(commandText, selectParameterValues, this.ColumnMapping);
		}

		protected List<DataRecord> ReadRowsByColumn(string columnName, object columnValue)
		{
			Dictionary<string, object> selectRowParameters = new Dictionary<string, object>();
			selectRowParameters.Add(columnName, columnValue);

			return this.ReadRowsByColumns(selectRowParameters);
		}

		protected List<DataRecord> ReadRowsByColumns(Dictionary<string, object> parameterNameValues)
		{
			List<object> selectParameterValues;
			string commandText = this.CreateSelectCommand(parameterNameValues, out selectParameterValues);

			return DataSource.ExecuteReader(commandText, selectParameterValues, this.ColumnMapping);
		}

		protected List<DataRecord> ReadAllRows()
		{
			string commandText = "SELECT * FROM " + this.FullTableName;

			return DataSource.ExecuteReader(commandText, null, this.ColumnMapping);
		}

		private string CreateSelectCommand(Dictionary<string, object> parameterNameValues, out List<object> selectParameterValues)
		{
			StringBuilder stringBuilder = new StringBuilder(256);

			stringBuilder.Append("SELECT * FROM ");
			stringBuilder.Append(this.FullTableName);
			stringBuilder.Append(" WHERE ");
			// Each column name and its value come from the same dictionary entry, so the pN
			// numbering matches selectParameterValues whatever order Keys enumerates in. For
			// example, {Email: e, Name: n} in that order gives Email = :p0 AND Name = :p1 with
			// values [e, n].
			var names = parameterNameValues.Keys;
			int counter = 0;
			selectParameterValues = new List<object>();
			foreach (var columnName in names)
			{
				if (counter > 0)
					stringBuilder.Append(" AND ");
				stringBuilder.Append(this.DataSource.QuoteColumnName(columnName));
				stringBuilder.Append(" = ");
				stringBuilder.Append(this.DataSource.ParameterPrefix);
				stringBuilder.Append("p");
				stringBuilder.Append(counter.ToString(CultureInfo.InvariantCulture));

				selectParameterValues.Add(parameterNameValues[columnName]);

				counter++;
			}

			return stringBuilder.ToString();
		}
		#endregion
		#region Virtual methods

		private bool IsUpdateColumn(string columnName)
		{
			// Called by the default GetUpdateColumns while the constructor runs, after
			// IdentityColumns has been set.
			return !this.IdentityColumns.Contains(columnName);
		}
		#endregion Virtual methods
	}
}
