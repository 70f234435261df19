/*
 * Supplies the DB2 behavior that the generic data set wizard reaches through DbDswHelperService
 * overrides: creating connections, commands, adapters, command builders and typed data sets,
 * naming components and reading schema metadata. Schema requests are rewritten into the provider's
 * collection names and restriction arrays, run through DB2Connection.GetSchema, then renamed and
 * sorted by SchemaMapper. Schemas take the place of databases, so the current schema serves as the
 * database name. Insert, update and delete commands come from a quoting DB2CommandBuilder. The
 * nested form adapts the adapter editor to the wizard and names new command components so they
 * don't collide.
 */
using Devart.Common.Design.DataSetWizard;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
	/// <summary>
	/// Holds no state: each member returns a constant, creates a new object or works only on its
	/// arguments.
	/// </summary>
	class DB2DswHelperService : DbDswHelperService
	{
		#region DbDswHelperService overrides

		public override string GeneratorName
		{
			get { return "dcDB2DataSetGenerator"; }
		}

		public override DataSet CreateDataSet()
		{
			return new DB2DataSet();
		}

		public override DataTable CreateDataTable()
		{
			return new DB2DataTable();
		}

		public override string ProviderPrefix
		{
			get { return "DB2"; }
		}

		/// <summary>
		/// Only TableDirect commands change: a table name such as ORDERS becomes the text query
		/// SELECT * FROM ORDERS, with the name used exactly as given; other command types are left
		/// alone.
		/// </summary>
		public override void ConvertSelectCommand(IDbCommand command)
		{
			if (command.CommandType == CommandType.TableDirect)
			{
				command.CommandText = "SELECT * FROM " + command.CommandText;
				command.CommandType = CommandType.Text;
			}
		}

		public override void DeriveParameters(IDbCommand command)
		{
			DB2CommandBuilder.DeriveParameters((DB2Command)command);
		}

		/// <summary>
		/// Builds a one-column table named Schemas whose Name column lists every schema when
		/// expandAll is set, or only the current schema otherwise, matching GetDatabaseName and
		/// UseSchemaInsteadOfDatabase, which also work in schemas.
		/// </summary>
		public override DataTable ExpandConnectionNode(IDbConnection connection, bool expandAll)
		{
			DB2Connection conn = (DB2Connection)connection;

			List<string> names = new List<string>();
			if (expandAll)
				names = DB2Utils.GetSchemaNames(conn);
			else
				names.Add(DB2Utils.GetCurrentSchema(conn));

			DataTable dt = new DataTable("Schemas");
			dt.Columns.Add("Name", typeof(string));

			foreach (string name in names)
			{
				DataRow dr = dt.NewRow();
				dr["Name"] = name;
				dt.Rows.Add(dr);
			}

			return dt;
		}

		public override string QuoteName(string val)
		{
			return DB2Utils.QuoteIfNeed(val);
		}

		public override bool ShowViews(IDbConnection connection)
		{
			return true;
		}

		public override bool ShowProcedures(IDbConnection connection)
		{
			return true;
		}

		public override bool ShowFunctions(IDbConnection connection)
		{
			return true;
		}

		public override Component CreateConnection()
		{
			return new DB2Connection();
		}

		public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
		{
			return new DB2Command(commandText, (DB2Connection)connection);
		}

		public override IComponent CreateDataAdapter(IDbCommand selectCommand)
		{
			return new DB2DataAdapter((DB2Command)selectCommand);
		}

		public override string GetDatabaseName(IDbConnection connection)
		{
			return DB2Utils.GetCurrentSchema((DB2Connection)connection);
		}

		/// <summary>
		/// Compares with the current schema using ordinal, case-sensitive string equality, so
		/// MYSCHEMA and myschema count as different.
		/// </summary>
		public override bool IsDbCurrent(IDbConnection connection, string database)
		{
			return GetDatabaseName(connection) == database;
		}

		public override void ParseName(string fullName, string defaultSchema, out string schema, out string dbObject)
		{
			DB2Utils.SplitQualifiedName(fullName, defaultSchema, out schema, out dbObject);
		}

		/// <summary>
		/// Does no splitting: A.B comes back as schema null and object A.B, unlike ParseName, which
		/// delegates to DB2Utils.SplitQualifiedName.
		/// </summary>
		public override void ParseUnquotedName(string fullName, string defaultSchema, out string schema, out string dbObject)
		{
			schema = null;
			dbObject = fullName;
		}

		public override void PrepareAdapters(IDbDataAdapter[] adapters)
		{
		}

		/// <summary>
		/// Connections are compared by reference, and tables that are not DB2DataTable are skipped
		/// in both loops and keep their FetchAll value.
		/// </summary>
		public override void PrepareDataSet(DataSet dataSet)
		{
			// Check, if all queries are executed on same connection
			object conn = null;
			int providerCount = 0;
			foreach (DataTable table in dataSet.Tables)
				if (table is DB2DataTable)
				{
					providerCount++;

					if (conn == null)
						conn = ((DB2DataTable)table).Connection;
					else
					{
						if (conn != ((DB2DataTable)table).Connection)
							// Executed on different connections - do not change FetchAll property
							return;
					}
				}

			// If all queries are executed on the same connection then FetchAll property can be switched ON
			if (providerCount > 0)
				foreach (DataTable table in dataSet.Tables)
					if (table is DB2DataTable)
						((DbDataTable)table).FetchAll = true;
		}

		public override DbCommandBuilder CreateCommandBuilder(IDbDataAdapter adapter)
		{
			DB2CommandBuilder builder = new DB2CommandBuilder((DB2DataAdapter)adapter);
			builder.Quoted = true;
			return builder;
		}

		public override DataAdapterEditorForm CreateDataAdapterEditorForm(global::Devart.Common.Design.DataSetWizard.DataSetWizard wizard, string tableName, bool hideUpdate)
		{
			DB2DataAdapterEditorForm form = new DataAdapterWizardForm(wizard, tableName, hideUpdate);
			form.DesignerHost = wizard.DesignerHost;
			form.Project = wizard.Project;
			return form;
		}

		public override ConnectionEditorForm CreateConnectionEditorForm()
		{
			return new DB2ConnectionEditorForm(null);
		}

		/// <summary>
		/// Translates the wizard's collection names and restrictions into what
		/// DB2Connection.GetSchema expects, then maps the result back by the requested name.
		/// Procedures, Functions, Tables and Views read restriction 0 (schema), and Columns,
		/// Indexes and IndexColumns also read restriction 1 (table), so shorter arrays throw
		/// IndexOutOfRangeException. Names matching no branch pass through unchanged.
		/// </summary>
		public override System.Data.DataTable GetSchema(System.Data.IDbConnection connection, string collectionName, string[] restrictionValues)
		{
			DB2Connection conn = (DB2Connection)connection;
			DataTable result;

			// Kept because collectionName may be replaced below; the mapper is chosen by this
			// original name, so Views still maps through the Views entry.
			string schemaName = collectionName;
			if (Utils.Compare(collectionName, "Procedures") || Utils.Compare(collectionName, "Functions"))
			{
				restrictionValues = new string[] { conn.Database, DB2Utils.QuoteIfNeed(restrictionValues[0]), null, null};
			}
			else
				if (Utils.Compare(collectionName, "Tables") || Utils.Compare(collectionName, "Views"))
				{
					// Example: Views with schema S gives {conn.Database, S quoted if needed, %,
					// VIEW} against the Tables collection.
					restrictionValues = new string[] { conn.Database, DB2Utils.QuoteIfNeed(restrictionValues[0]), "%", Utils.Compare(collectionName, "Tables") ? "TABLE" : "VIEW" };
					collectionName = "Tables";
				}
				else
					if (Utils.Compare(collectionName, "Columns"))
					{
						restrictionValues = new string[] { conn.Database, DB2Utils.QuoteIfNeed(restrictionValues[0]), DB2Utils.QuoteIfNeed(restrictionValues[1]) };
					}
					else
						if (Utils.Compare(collectionName, "Indexes"))
						{
							restrictionValues = new string[] { conn.Database, DB2Utils.QuoteIfNeed(restrictionValues[0]), DB2Utils.QuoteIfNeed(restrictionValues[1]) };
							collectionName = "PrimaryKeys";
						}
						else
							if (Utils.Compare(collectionName, "IndexColumns"))
							{
								restrictionValues = new string[] { conn.Database, DB2Utils.QuoteIfNeed(restrictionValues[0]), DB2Utils.QuoteIfNeed(restrictionValues[1]) };
								collectionName = "PrimaryKeys";
							}
							else
								if (Utils.Compare(collectionName, "ForeignKeyColumns") || Utils.Compare(collectionName, "ForeignKeys"))
								{
									// Six slots with the database at index 3, schema at 4 and
									// table at 5; missing restrictions stay null, so an empty
									// array is accepted.
									string[] resVal = { null, null, null, conn.Database, null, null };
									if (restrictionValues.Length > 0)
										resVal[4] = DB2Utils.QuoteIfNeed(restrictionValues[0]);
									if (restrictionValues.Length > 1)
										resVal[5] = DB2Utils.QuoteIfNeed(restrictionValues[1]);
									restrictionValues = resVal;
									collectionName = "ForeignKeys";
								}

			result = conn.GetSchema(collectionName, restrictionValues);

			// Only Columns reaches this branch, since that name is never replaced; its rows are
			// sorted by ORDINAL_POSITION before the mapper renames columns.
			if (Utils.Compare(collectionName, "Columns"))
			{
				result = DB2Utils.SortedCopy(result, "ORDINAL_POSITION");
			}

			return SchemaMapper.MapTableByName(result, schemaName);
		}

		public override bool UseSchemaInsteadOfDatabase
		{
			get { return true; }
		}

		public override string ToString()
		{
			return this.ProviderName;
		}

		#endregion

		#region DataSetWizardHelperService Members

		public override Type DataSetType
		{
			get { return typeof(DB2DataSet); }
		}

		public override string ProviderName
		{
			get { return "dotConnect for DB2"; }
		}

		public override string AssemblyName
		{
			get { return "Devart.Data.DB2"; }
		}

		public override string HelpPrefix
		{
			get { return "ms-help://Devart.Data.DB2/dcDB2/DataSetWizard.html#step"; }
		}

		#endregion

		#region DbDswHelperService Members

		public override Type ConnectionType
		{
			get { return typeof(DB2Connection); }
		}

		public override Type DataAdapterType
		{
			get { return typeof(DB2DataAdapter); }
		}

		public override Type CommandBuilderType
		{
			get { return typeof(DB2CommandBuilder); }
		}

		public override string CommandName
		{
			get { return "db2Command"; }
		}

		public override string DataAdapterName
		{
			get { return "db2DataAdapter"; }
		}

		public override string CommandBuilderName
		{
			get { return "db2CommandBuilder"; }
		}

		/// <summary>
		/// The string is parsed and rebuilt with Password set to an empty string, so the other keys
		/// survive while the password value does not.
		/// </summary>
		public override string RemovePassword(string connectionString)
		{
			DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder(connectionString);
			builder.Password = "";
			return builder.ToString();
		}

		public override bool IsFatalException(Exception ex)
		{
			return false;
		}

		public override string ConnectionName
		{
			get { return "db2Connection"; }
		}


		public override ConnectionHelperService CreateConnectionHelper(IServiceProvider serviceProvider, IIdeProject project)
		{
			return new DB2ConnectionHelper(serviceProvider, project);
		}

		/// <summary>
		/// Both strings are lower-cased whole, so keys and values compare without case, and
		/// passwords are blanked, so strings differing only in password are equal; EquivalentTo
		/// ignores key order. A null argument throws on ToLower.
		/// </summary>
		public override bool CompareConnectionStrings(string connString1, string connString2)
		{
			DB2ConnectionStringBuilder builder1 = new DB2ConnectionStringBuilder(connString1.ToLower());
			DB2ConnectionStringBuilder builder2 = new DB2ConnectionStringBuilder(connString2.ToLower());

			builder1.Password = string.Empty;
			builder2.Password = string.Empty;

			return builder1.EquivalentTo(builder2);
		}

		#endregion

		#region DataSetWizardExtensions

		public override string InvariantProviderName
		{
			get { return "Devart.Data.DB2"; }
		}

		/// <summary>
		/// Fills only the commands the adapter lacks, keeping any already set; the builder uses the
		/// given refresh mode and conflict option.
		/// </summary>
		public override void GenerateUpdateCommands(IDbDataAdapter adapter, RefreshRowMode refreshRowMode, ConflictOption conflictOption)
		{
			DB2CommandBuilder cmdBuilder = new DB2CommandBuilder((DB2DataAdapter)adapter);
			cmdBuilder.RefreshMode = refreshRowMode;
			cmdBuilder.ConflictOption = conflictOption;
			cmdBuilder.Quoted = true;

			// Each command is built in its own try block, so a failure leaves just that command
			// null and the others are still attempted.
			if (adapter.InsertCommand == null)
				try
				{
					adapter.InsertCommand = cmdBuilder.GetInsertCommand(true);
				}
				catch 
				{
					// Failed to build the command
				}
			if (adapter.UpdateCommand == null)
				try
				{
					adapter.UpdateCommand = cmdBuilder.GetUpdateCommand(true);
				}
				catch 
				{
					// Failed to build the command
				}
			if (adapter.DeleteCommand == null)
				try
				{
					adapter.DeleteCommand = cmdBuilder.GetDeleteCommand(true);
				}
				catch 
				{
					// Failed to build the command
				}
		}

		public override Type ProviderFactoryType
		{
			get { return typeof(DB2ProviderFactory); }
		}

		public override string DbToolsProviderGuid
		{
			get { return null; }
		}

		public override string ProviderGuid
		{
			get { return "4A02248E-E2A5-4130-A843-2420DF04EBCD"; }
		}

		#endregion

		/// <summary>
		/// Adapter editor shown inside the wizard: it takes connections from the wizard and adds
		/// its command components to the wizard's container.
		/// </summary>
		private class DataAdapterWizardForm : DB2DataAdapterEditorForm, IDswConnectionsProvider
		{
			global::Devart.Common.Design.DataSetWizard.DataSetWizard m_Wizard;
			string m_TableName;

			public DataAdapterWizardForm(global::Devart.Common.Design.DataSetWizard.DataSetWizard wizard, string tableName, bool hideUpdate)
				: base(false)
			{
				// The fields are assigned before InitDataAdapter is called, and the overrides
				// below read them.
				if (hideUpdate)
					HideUpdateTabs();
				m_Wizard = wizard;
				m_TableName = tableName;
				InitDataAdapter();
			}

			#region IDswConnectionsProvider Members

			public ArrayList GetConnections()
			{
				return DbDswHelperService.GetWizardConnections(m_Wizard);
			}

			public void AddConnection(string titlePattern, DesignConnection designConnection)
			{
				DbDswHelperService.AddWizardConnection(m_Wizard, titlePattern, designConnection);
			}


			#endregion

			/// <summary>
			/// Names the command Prefix plus a counter from 1, raising the counter until neither
			/// the designer host's container nor the wizard's container holds that name. Example:
			/// with db2Command1 and db2Command2 taken, it becomes db2Command3. An empty suffix uses
			/// the provider's CommandName as prefix.
			/// </summary>
			protected override IDbCommand CreateCommandComponent(string commandNameSuffix)
			{
				IDbCommand cmd = m_Wizard.Provider.CreateCommand(String.Empty, null);
				string Prefix;
				if (commandNameSuffix != String.Empty)
					Prefix = DesignUtils.GenerateName(cmd) + commandNameSuffix;
				else
					Prefix = m_Wizard.Provider.CommandName;
				string name;
				int i = 1;
				if (m_Wizard.DesignerHost != null)
				{
					System.ComponentModel.ComponentCollection Components = m_Wizard.DesignerHost.Container.Components;
					name = Prefix + i.ToString();
					while (Components[name] != null)
						name = Prefix + (++i).ToString();
				}
				else
					name = Prefix + i.ToString();

				System.ComponentModel.ComponentCollection ContainerComponents = m_Wizard.Container.Components;
				// The counter continues from the first loop; this pass also checks the wizard's
				// own container, which the first loop does not.
				while (ContainerComponents[name] != null || (m_Wizard.DesignerHost != null && m_Wizard.DesignerHost.Container.Components[name] != null))
					name = Prefix + (++i).ToString();

				m_Wizard.Container.Add(cmd as IComponent, name);
				return cmd;
			}

			protected override void Preview()
			{
				base.PreviewDataAdapter(m_Wizard.Project);
			}

			protected override bool PickConnection()
			{
				if (DataAdapterDesigner.PickConnection(localDataAdapter.SelectCommand, false, this))
				{
					// After a successful pick, the insert, update and delete commands take the
					// select command's connection so all four share it.
					localDataAdapter.InsertCommand.Connection = localDataAdapter.SelectCommand.Connection;
					localDataAdapter.UpdateCommand.Connection = localDataAdapter.SelectCommand.Connection;
					localDataAdapter.DeleteCommand.Connection = localDataAdapter.SelectCommand.Connection;
					return true;
				}
				return false;
			}

			protected override void Init()
			{
				// The title is read before base.Init runs; with title Edit and table ORDERS the
				// result is Edit: ORDERS, while a null or empty table name leaves Text as
				// base.Init left it.
				string titlePattern = Text;

				base.Init();

				if (m_TableName != null && m_TableName != string.Empty)
					Text = titlePattern + ": " + m_TableName;
			}

			/// <summary>
			/// Needs the wizard to have a designer host, since its container is returned directly.
			/// </summary>
			protected override System.ComponentModel.IContainer Form
			{
				get
				{
					return m_Wizard.DesignerHost.Container;
				}
			}

		}
	}
}
