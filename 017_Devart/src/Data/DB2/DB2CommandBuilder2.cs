using System;
using System.ComponentModel;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.Text;
using IBM.Data.DB2;
using Devart.Common;
using Devart.Common.Devart.Data.DB2188717;

namespace Devart.Data.DB2
{
	/// <summary>
	/// Automatically generates single-table commands used to reconcile changes made to a DataSet with the associated database.
	/// </summary>
	[DbResDescriptionAttribute("DbCommandBuilder_Description")]
	[DesignerAttribute("Devart.Data.DB2.Design.DB2CommandBuilderDesigner, Devart.Data.DB2.Design")]
	[ToolboxItem(true)]
	public sealed class DB2CommandBuilder : DbCommandBuilderBase
	{
		public DB2CommandBuilder() : base()
		{
			// The base constructor may register a finalizer; suppressing it here means disposal
			// relies on explicit Dispose only.
			GC.SuppressFinalize(this);
			// DB2 delimits identifiers with double quotes, so both prefix and suffix are the same
			// character and QuoteIdentifier compares against their first characters.
			QuotePrefix = "\"";
			QuoteSuffix = "\"";
			// Identity values are fetched by appending a query in ExecuteWithIdentityRetrieval
			// rather than through an output clause.
			UseOutputClause = false;
		}

		public DB2CommandBuilder(DB2DataAdapter adapter) : this()
		{
			SetDataAdapter(adapter);
		}

		/// <summary>
		/// Applies the parameter information.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <param name="row">The row.</param>
		/// <param name="statementType">Type of the statement.</param>
		/// <param name="whereClause">If set to <c>true</c> then where clause.</param>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
			// The cast throws InvalidCastException if the base builder hands over a parameter
			// created by another provider.
			DB2Parameter param = (DB2Parameter)parameter;
			// The row is a schema table row, so each column read here is a schema attribute of the
			// source column, not data.
			param.IsNullable = Convert.ToBoolean(row[SchemaTableColumn.AllowDBNull]);

			object type = row[SchemaTableColumn.ProviderType];
			// The unboxing cast requires the schema's ProviderType to hold a boxed DB2Type
			// exactly; a boxed int of a different enum type would fail here.
			param.SetDB2Type((DB2Type)type);

			object size = row[SchemaTableColumn.NumericPrecision];
			if (DBNull.Value != size)
			{
				// Precision arrives as a boxed short and must be unboxed as short before
				// narrowing; the byte cast keeps only the low eight bits, so 300 becomes 44.
				byte num = (byte)(short)size;
				// A value of 0xff means "not reported" and is stored as 0 so the provider picks
				// its own precision.
				param.Precision = (num != 0xff) ? num : (byte)0;
			}
			size = row[SchemaTableColumn.NumericScale];
			if (DBNull.Value != size)
			{
				byte num = (byte)(short)size;
				// Same rule as precision: 0xff is treated as unknown and becomes 0.
				param.Scale = (num != 0xff) ? num : (byte)0;
			}
		}

		/// <summary>
		/// Clears and refreshes the parameters of the command.
		/// </summary>
		/// <param name="command">The command.</param>
		public static void ResetCommand(DB2Command command)
		{
			CommonUtils.CheckNotNull(command, "command");

			// Stored procedures always get their parameters re-derived; text commands keep their
			// parameters only when explicitly prepared.
			if (command.CommandType == CommandType.StoredProcedure || !command.ExplicitPrepare)
			{
				// Clearing before the refresh avoids duplicating parameters already present in the
				// collection.
				command.GetParameters().Clear();
				command.RefreshCommand();
			}
		}

		/// <summary>
		/// Gets the automatically generated insert command.
		/// </summary>
		/// <returns>The insert command.</returns>
		public DB2Command GetInsertCommand()
		{
			return (DB2Command)base.GetInsertCommand();
		}

		/// <summary>
		/// Gets the automatically generated insert command.
		/// </summary>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The insert command.</returns>
		public DB2Command GetInsertCommand(bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetInsertCommand(useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated update command.
		/// </summary>
		/// <returns>The update command.</returns>
		public DB2Command GetUpdateCommand()
		{
			return (DB2Command)base.GetUpdateCommand();
		}

		/// <summary>
		/// Gets the automatically generated update command.
		/// </summary>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The update command.</returns>
		public DB2Command GetUpdateCommand(bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetUpdateCommand(useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated insert command.
		/// </summary>
		/// <param name="tableNames">The table names.</param>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The insert command.</returns>
		public DB2Command GetInsertCommand(string[] tableNames, bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetInsertCommand(tableNames, useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated delete command.
		/// </summary>
		/// <returns>The delete command.</returns>
		public DB2Command GetDeleteCommand()
		{
			return (DB2Command)base.GetDeleteCommand();
		}

		/// <summary>
		/// Gets the automatically generated delete command.
		/// </summary>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The delete command.</returns>
		public DB2Command GetDeleteCommand(bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetDeleteCommand(useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated update command.
		/// </summary>
		/// <param name="tableNames">The table names.</param>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The update command.</returns>
		public DB2Command GetUpdateCommand(string[] tableNames, bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetUpdateCommand(tableNames, useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated select command.
		/// </summary>
		/// <returns>The select command.</returns>
		public DB2Command GetSelectCommand()
		{
			return (DB2Command)base.GetSelectCommand();
		}

		/// <summary>
		/// Gets the automatically generated select command.
		/// </summary>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The select command.</returns>
		public DB2Command GetSelectCommand(bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetSelectCommand(useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the automatically generated delete command.
		/// </summary>
		/// <param name="tableNames">The table names.</param>
		/// <param name="useColumnsForParameterNames">If set to <c>true</c> [use columns for parameter names].</param>
		/// <returns>The delete command.</returns>
		public DB2Command GetDeleteCommand(string[] tableNames, bool useColumnsForParameterNames)
		{
			return (DB2Command)base.GetDeleteCommand(tableNames, useColumnsForParameterNames);
		}

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		/// <param name="parameterOrdinal">The parameter ordinal.</param>
		/// <returns>
		/// The parameter name.
		/// </returns>
		protected override string GetParameterName(int parameterOrdinal)
		{
			// Names and placeholders share the "@p" form with an invariant-culture ordinal, so
			// ordinal 3 gives "@p3" in both places and they match.
			return "@p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the parameter name.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <returns>The parameter name prefixed with "@".</returns>
		protected override string FormatParameterName(string parameterName)
		{
			return ("@" + parameterName);
		}

		/// <summary>
		/// Gets the name of the parameter placeholder.
		/// </summary>
		/// <param name="parameterOrdinal">The parameter ordinal.</param>
		/// <returns>
		/// The placeholder for the parameter name.
		/// </returns>
		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			// Must stay identical to GetParameterName, or the placeholder in the SQL text would
			// not bind to a parameter.
			return("@p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns the name of the parameter to use in a parameterized SQL statement.
		/// </summary>
		/// <param name="parameterName">The name of a parameter in a parameterized statement.</param>
		/// <returns>
		/// The name of the parameter prefixed with "@".
		/// </returns>
		protected override string EnsureParameterPrefix(string parameterName)
		{
			int length = parameterName.Length;

			// An empty name throws IndexOutOfRangeException here, because the first character is
			// read without a length check.
			if (parameterName[0] == '@')
				return parameterName;
			
			return "@" + parameterName;
		}

		/// <summary>
		/// Determines whether the specified string is the quote character.
		/// </summary>
		/// <param name="dataTypeName">Name of the data type.</param>
		/// <param name="isQuoted">if set to <c>true</c> [is quoted].</param>
		/// <returns>
		/// 	<c>true</c> if the specified string is the quote character; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsQuoteCharacter(string dataTypeName, bool isQuoted)
		{
			return dataTypeName == "\"";
		}

		/// <summary>
		/// Quotes the SQL identifier.
		/// </summary>
		/// <param name="unquotedIdentifier">The unquoted identifier.</param>
		/// <returns>
		/// The string containing the quoted identifier.
		/// </returns>
		public override string QuoteIdentifier(string unquotedIdentifier)
		{
			CommonUtils.CheckNotNull(unquotedIdentifier, "unquotedIdentifier");

			// Without both quote strings there is nothing to quote with, so the identifier is
			// returned as is; an empty identifier is also returned unchanged.
			if (CommonUtils.IsNullOrEmpty(QuotePrefix) || CommonUtils.IsNullOrEmpty(QuoteSuffix) || CommonUtils.IsNullOrEmpty(unquotedIdentifier))
				return unquotedIdentifier;
			
			StringBuilder sb = new StringBuilder();
			// Each dot-separated part is quoted on its own, so SCHEMA.TAB becomes "SCHEMA"."TAB";
			// a dot inside an already quoted name is still treated as a separator.
			string[] parts = unquotedIdentifier.Split('.');

			for (int i=0; i < parts.Length; i++)
			{
				var part = parts[i];
				// A part that already starts with the prefix and ends with the suffix is kept
				// verbatim, so quoting twice gives the same result. An empty part, as in "A..B",
				// throws here.
				if (part[0] != QuotePrefix[0] || part[part.Length - 1] != QuoteSuffix[0])
				{
					if (i > 0)
						sb.Append(".");

					if (ShouldQuoteIdentifier())
						sb.Append(QuotePrefix + parts[i].Replace("\"", "\"\"") + QuoteSuffix);
					else
						sb.Append(parts[i]);
				}
				else
				{
					if (i > 0)
						sb.Append(".");

					sb.Append(part);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Unquotes the SQL identifier.
		/// </summary>
		/// <param name="quotedIdentifier">The quoted identifier.</param>
		/// <returns>
		/// The string containing the unquoted identifier.
		/// </returns>
		public override string UnquoteIdentifier(string quotedIdentifier)
		{
			CommonUtils.CheckNotNull(quotedIdentifier, "quotedIdentifier");

			if (ShouldQuoteIdentifier())
			{
				// When quoting is on, the input must be at least two characters long and wrapped
				// in the quote strings, or an ArgumentException is thrown.
				if (quotedIdentifier.Length < 2 || !quotedIdentifier.StartsWith(QuotePrefix) || !quotedIdentifier.EndsWith(QuoteSuffix))
					throw new ArgumentException(MsgTools.GetResString("IdentifierIsNotQuoted"));
				else
					return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
			}
			else
				return quotedIdentifier;
		}

		/// <summary>
		/// Registers or unregisters the row updating handler.
		/// </summary>
		/// <param name="adapter">The adapter.</param>
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			// The base calls this both when detaching from the current adapter and when attaching
			// to a new one; equality with the current DataAdapter is what tells removal from
			// addition.
			if (adapter == this.DataAdapter)
				((DB2DataAdapter)adapter).RemoveRowUpdatingHandler(new DB2RowUpdatingEventHandler(SetUpdatingRow));
			else
				((DB2DataAdapter)adapter).AddRowUpdatingHandler(new DB2RowUpdatingEventHandler(SetUpdatingRow));
		}

		/// <summary>
		/// Builds the returning.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="statementType">Type of the statement.</param>
		protected override void BuildReturning(IDbCommand command, StatementType statementType)
		{
			ExecuteWithIdentityRetrieval(command, null, false, statementType);
		}

		/// <summary>
		/// Builds the returning.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="hasAutoincColumn">If set to <c>true</c> [has autoinc column].</param>
		/// <param name="statementType">Type of the statement.</param>
		protected override void BuildReturning(IDbCommand command, bool hasAutoincColumn, StatementType statementType)
		{
			ExecuteWithIdentityRetrieval(command, null, hasAutoincColumn, statementType);
		}

		protected override void ExecuteWithIdentityRetrieval(IDbCommand command, string[] readableColumns, bool hasAutoincColumn, StatementType statementType)
		{
			// Returning mode is switched on before the check, so it stays on even when no extra
			// SQL is appended.
			SetUseReturning(true);
			string additionalCommand = null;

			// Identity retrieval applies only to inserts, and only when auto-increment keys are
			// requested in Return.
			if ((this.Return & ReturnType.AutoIncrementKeyMask) != 0 && statementType == StatementType.Insert)
			{
				additionalCommand = GetInsertSql(null, null, hasAutoincColumn);
			}

			// If no identity query could be produced, the base retrieval logic handles the
			// command.
			if (additionalCommand == String.Empty || additionalCommand == null)
				base.ExecuteWithIdentityRetrieval(command, readableColumns, hasAutoincColumn, statementType);
			else
			{
				// The identity query is appended as a second statement after ";", so the command
				// text becomes a batch that runs on the same connection as the insert.
				command.CommandText = command.CommandText + ";" + additionalCommand;
				// The adapter maps the identity row that the query returns back into the new row.
				command.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;
				// The cached insert command is dropped so the next insert is built again rather
				// than reusing text that already has the suffix.
				lastInsertCommand = null;
			}
		}

		/// <summary>
		/// Gets the SQL that returns the last inserted identity value.
		/// </summary>
		/// <returns>The identity retrieval SQL.</returns>
		protected override string GetIdentityRetrievalSql()
		{
			// IDENTITY_VAL_LOCAL() returns the identity value most recently assigned by an insert
			// in the current connection.
			return "IDENTITY_VAL_LOCAL()";
		}

		/// <summary>
		/// Sets the updating row.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Devart.Data.DB2.DB2RowUpdatingArgs"/> instance containing the event data.</param>
		private void SetUpdatingRow(object sender, DB2RowUpdatingArgs e)
		{
			// Records whether a command existed before the handlers ran, so the code below reacts
			// only to a command that the handler itself supplied.
			bool autoGenerated = e.DB2Command != null;
			this.RowUpdatingHandler(e);
			if (!autoGenerated && e.DB2Command != null)
			{
				// A command created during the event has no returning SQL yet, so it is added here
				// when Return asks for non-nullable fields on updates or auto-increment keys on
				// inserts.
				if ((e.StatementType == StatementType.Update && (Return & ReturnType.NonNullableFieldsMask) != 0)
					|| (e.StatementType == StatementType.Insert && (Return & ReturnType.AutoIncrementKeyMask) != 0))
				{
					ExecuteWithIdentityRetrieval((IDbCommand)e.DB2Command, null, false, e.StatementType);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value specifying the Catalog Location. Default location is CatalogLocation.Start.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A value that specifies the catalog location.
		/// </returns>
		public override CatalogLocation CatalogLocation
		{
			get { return CatalogLocation.Start; }
			set
			{ 
				// Only CatalogLocation.Start is supported; setting the current value is accepted
				// so designers and serializers can assign it without error.
				if (CatalogLocation.Start != value)
					throw new ArgumentException("CatalogLocation");
			}
		}

		/// <summary>
		/// Gets or sets the Catalog Separator string to be used in the identifier. Default value is "."
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The character string to use in the identifier.
		/// </returns>
		public override String CatalogSeparator
		{
			get { return ("."); }
			set 
			{ 
				// The separator is fixed at "."; any other value throws, and assigning "." does
				// nothing.
				if ("." != value)
					throw new ArgumentException("CatalogSeparator");
			}
		}

		/// <summary>
		/// Gets the data adapter for which to automatically generate DB2 statements.
		/// </summary>
		/// <returns>The data adapter.</returns>
		public DB2DataAdapter GetDataAdapter()
		{
			return (DB2DataAdapter)DataAdapter;
		}

		/// <summary>
		/// Sets the data adapter for which to automatically generate DB2 statements.
		/// </summary>
		/// <param name="value">The data adapter.</param>
		public void SetDataAdapter(DB2DataAdapter value)
		{
			DataAdapter = value;
		}

		/// <summary>
		/// Gets the quote characters.
		/// </summary>
		/// <returns>The quote chars.</returns>
		protected override char[] GetIdentifierSeparators()
		{
			return "\"".ToCharArray();
		}

		/// <summary>
		/// Gets or sets a value specifying the Schema Separator string to be used in the identifier. Default value is ".".
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The schema separator string.
		/// </returns>
		public override String SchemaSeparator
		{
			get { return ("."); }
			set 
			{
				if ("." != value)
					throw new ArgumentException("SchemaSeparator");
			}
		}

		/// <summary>
		/// Gets the schema separators joined by ";".
		/// </summary>
		/// <returns>The schema separators.</returns>
		public override string GetSchemaSeparators()
		{
			// Null is returned as an empty string, so SetSchemaSeparators can compare and skip a
			// redundant refresh.
			if (schemaSeparators == null)
				return string.Empty;

			return string.Join(";", schemaSeparators);
		}

		/// <summary>
		/// Sets the schema separators and refreshes the schema.
		/// </summary>
		/// <param name="value">The schema separators.</param>
		public override void SetSchemaSeparators(string value)
		{
			// The schema is refreshed only when the value actually changes, because a refresh
			// discards the generated commands.
			if (GetSchemaSeparators() != value)
			{
				if (CommonUtils.IsNullOrEmpty(value))
					schemaSeparators = null;
				else
					schemaSeparators = CommonUtils.Split(value, new char[] { ';' });

				RefreshSchema();
			}
		}

		/// <summary>
		/// Gets the catalog name.
		/// </summary>
		/// <returns>The name of the catalog.</returns>
		public string GetCatalogName()
		{
			return base.CatalogName;
		}

		/// <summary>
		/// Sets the catalog name.
		/// </summary>
		/// <param name="value">The name of the catalog.</param>
		public void SetCatalogName(string value)
		{
			base.CatalogName = value;
		}

		/// <summary>
		/// Gets the schema name.
		/// </summary>
		/// <returns>The name of the schema.</returns>
		public string GetSchemaName()
		{
			return base.SchemaName;
		}

		/// <summary>
		/// Sets the schema name.
		/// </summary>
		/// <param name="value">The name of the schema.</param>
		public void SetSchemaName(string value)
		{
			base.SchemaName = value;
		}

		/// <summary>
		/// Gets the quoted identifier characters.
		/// </summary>
		/// <returns>The quoted identifier characters.</returns>
		public override string GetQuotedIdentifierChars()
		{
			return base.GetQuotedIdentifierChars();
		}

		/// <summary>
		/// Sets the quoted identifier characters.
		/// </summary>
		/// <param name="value">The quoted identifier characters.</param>
		public override void SetQuotedIdentifierChars(string value)
		{
			base.SetQuotedIdentifierChars(value);
		}
	}
}
