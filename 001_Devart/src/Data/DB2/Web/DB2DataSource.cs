using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;
using Devart.Common;
using Devart.Common.Web;

namespace Devart.Data.DB2.Web
{
    /// <summary>
    /// Represents a control that enables declarative access to the DB2 database through data-bound controls.
    /// </summary>
    [ToolboxBitmap(typeof(DB2DataSource))]
    [Designer("Devart.Data.DB2.Design.DB2DataSourceDesigner, Devart.Data.DB2.Design, Version=4.1.10.0, Culture=neutral, PublicKeyToken=09af7300eec23701")]
    [Description("Connect to DB2 database")]
    public class DB2DataSource : DbSqlDataSource
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2DataSource"/> class,
        /// using the specified initial property settings.
        /// </summary>
        public DB2DataSource()
            : base()
        {
            // Sets the provider name, which the property attributes declare as the default.
            ProviderName = "Devart.Data.DB2";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2DataSource"/> class,
        /// using the specified connection string and select command.
        /// </summary>
        /// <param name="connectionString">The connection string used by the SqlDataSource object.</param>
        /// <param name="selectCommand">The SQL statement used by the <see cref="DbSqlDataSource.Select"/> method to retrieve data from the database.</param>
        public DB2DataSource(string connectionString, string selectCommand)
            : base(connectionString, selectCommand)
        {
            ProviderName = "Devart.Data.DB2";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2DataSource"/> class,
        /// using the specified provider name, connection string, and select command.
        /// </summary>
        /// <param name="providerName">The name of the data provider for the ADO.NET data source that the SqlDataSource object represents.</param>
        /// <param name="connectionString">The connection string used by the SqlDataSource object.</param>
        /// <param name="selectCommand">The SQL statement used by the <see cref="DbSqlDataSource.Select"/> method to retrieve data from the database.</param>
        public DB2DataSource(string providerName, string connectionString, string selectCommand) : base(providerName, connectionString, selectCommand)
        {

        }
        #endregion

        /// <summary>
        /// A value of -1 means no paging request is pending; OnSelecting sets these fields and
        /// OnSelected resets them.
        /// </summary>
        private int startPageIndex = -1;
        private int pageSize = -1;

        /// <summary>
        /// Every command from this factory reads the owner's pending page window when it runs.
        /// </summary>
        protected override DbProviderFactory GetDbProviderFactory()
        {
            return new DB2UseServerPagingFactory(this);
        }

        /// <summary>
        /// Command that turns a normal reader call into a paged one while the owner has a page
        /// window set.
        /// </summary>
        private sealed class DB2UseServerPagingCommand : DB2Command
        {
            private readonly DB2DataSource owner;
            private bool isExecuting;

            public DB2UseServerPagingCommand(DB2DataSource owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The paged path may call back into this method, so the flag sends the inner call
            /// straight to the base and stops endless recursion.
            /// </summary>
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                if (isExecuting)
                    return base.ExecuteDbDataReader(behavior);
                isExecuting = true;
                try
                {
                    // Start index -1 means no page window was requested, so the whole result set
                    // is read.
                    if (owner.startPageIndex != -1)
                        return ExecutePageReader(behavior, owner.startPageIndex, owner.pageSize);
                    else
                        return ExecuteReader(behavior);
                }
                finally
                {
                    // Cleared in finally so that a failed execution does not leave later calls
                    // stuck on the base path.
                    isExecuting = false;
                }
            }
        }

        private sealed class DB2UseServerPagingFactory : DB2ProviderFactory
        {
            private readonly DB2DataSource owner;

            public DB2UseServerPagingFactory(DB2DataSource owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Every command takes its timeout from DefaultCommandTimeout in the owner's current
            /// connection string.
            /// </summary>
            public override DbCommand CreateCommand()
            {
                DB2ConnectionStringBuilder scsb = new DB2ConnectionStringBuilder(owner.ConnectionString);
                DB2Command cmd = new DB2UseServerPagingCommand(owner);
                cmd.CommandTimeout = scsb.DefaultCommandTimeout;
                return cmd;
            }
        }

        private sealed class DB2DataSourceView : DbSqlDataSourceView
        {
            private readonly DB2DataSource owner;

            public DB2DataSourceView(DB2DataSource owner, string viewName, System.Web.HttpContext context) : base(owner, viewName, context)
            {
                this.owner = owner;
            }

            /// <summary>
            /// In Auto mode, stores the page window on the owner, sets up a count query, and may
            /// replace the ORDER BY before the base handler runs.
            /// </summary>
            protected override void OnSelecting(SqlDataSourceSelectingEventArgs e)
            {
                if (Paging == DataPagingMode.Auto)
                {
                    if (SelectCommandType == SqlDataSourceCommandType.Text)
                    {
                        // These values live on the control, not on the command, so they stay in
                        // effect until OnSelected clears them.
                        owner.startPageIndex = e.Arguments.StartRowIndex;
                        owner.pageSize = e.Arguments.MaximumRows;

                        // Wraps the unchanged query, before any re-sorting, so the total is
                        // counted over all rows; for example "select * from T" becomes "select
                        // count(*) from (select * from T) a".
                        SetRecordCountCommand(new DB2Command("select count(*) from (" + e.Command.CommandText + ") a",
                                                                 (DB2Connection)e.Command.Connection));
                        // The query is parsed and rebuilt even without a sort expression, so the
                        // text sent to the server is the parser's output, not the user's string.
                        var selectStatement = DB2SelectStatement.Parse(e.Command.CommandText, ParserBehavior.Default);
                        if (!string.IsNullOrEmpty(e.Arguments.SortExpression))
                        {
                            // The requested sort replaces any existing ORDER BY rather than adding
                            // to it.
                            selectStatement.OrderBy.Clear();
                            selectStatement.OrderBy.Add(e.Arguments.SortExpression, false);
                        }
                        e.Command.CommandText = selectStatement.ToString();
                    }
                    else
                        throw new NotSupportedException("Automatic server-side paging and sorting supported only for DB2DataSourceCommandType.Text.");
                }

                // Runs last so that handlers on the base path see the rewritten command text.
                base.OnSelecting(e);
            }

            /// <summary>
            /// Resets the page window after every select so that later commands from the same
            /// control run unpaged.
            /// </summary>
            protected override void OnSelected(SqlDataSourceStatusEventArgs e)
            {
                owner.startPageIndex = owner.pageSize = -1;
                base.OnSelected(e);
            }

            protected override string ParameterPrefix
            {
                get { return "@"; }
            }
        }

        /// <summary>
        /// Gets or sets the name of the .NET Framework data provider that the <see cref="DbSqlDataSource"/> control represents.
        /// </summary>
        /// <returns>The name of the .NET Framework data provider that the <see cref="DbSqlDataSource"/> control represents, such as "Devart.Data.DB2" (the default).</returns>
        [Browsable(true)]
        [Bindable(false)]
        [DefaultValue("Devart.Data.DB2")]
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public override string ProviderName
        {
            get
            {
                return base.ProviderName;
            }
            set
            {
                base.ProviderName = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL cache dependency of the data source.
        /// </summary>
        [DefaultValue("")]
        [Editor("Devart.Data.DB2.Design.DB2DataSourceSqlCacheDependencyEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public override string SqlCacheDependency
        {
            get
            {
                return base.SqlCacheDependency;
            }
            set
            {
                base.SqlCacheDependency = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement that is used to retrieve data from the underlying database.
        /// </summary>
        /// <returns>A string that represents the select operation to perform.</returns>
        [DefaultValue("")]
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public new string SelectCommand
        {
            get
            {
                return base.SelectCommand;
            }
            set
            {
                base.SelectCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement that is passed to the underlying database when Update is called.
        /// </summary>
        /// <returns>A string that represents the update operation to perform. If a stored procedure is specified by <see cref="UpdateCommandType"/>, the default is an empty string (""), otherwise the default is null.</returns>
        [DefaultValue("")]
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public new string UpdateCommand
        {
            get
            {
                return base.UpdateCommand;
            }
            set
            {
                base.UpdateCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement that is passed to the underlying database when Insert is called.
        /// </summary>
        /// <returns>A string that represents the insert operation to perform. If a stored procedure is specified by <see cref="InsertCommandType"/>, the default is an empty string (""), otherwise the default is null.</returns>
        [DefaultValue("")]
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public new string InsertCommand
        {
            get
            {
                return base.InsertCommand;
            }
            set
            {
                base.InsertCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement that is passed to the underlying database when Delete is called.
        /// </summary>
        /// <returns>A string that represents the delete operation to perform. If a stored procedure is specified by <see cref="DeleteCommandType"/>, the default is an empty string (""), otherwise the default is null.</returns>
        [DefaultValue("")]
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public new string DeleteCommand
        {
            get
            {
                return base.DeleteCommand;
            }
            set
            {
                base.DeleteCommand = value;
            }
        }

        /// <summary>
        /// Gets the collection of parameters that are used when the SQL statement or stored procedure is executed.
        /// </summary>
        /// <returns>A <see cref="ParameterCollection"/> that contains the parameters that are used when the SQL statement or stored procedure is executed.</returns>
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        public new ParameterCollection SelectParameters
        {
            get
            {
                return base.SelectParameters;
            }
        }

        /// <summary>
        /// The designer persists the parameter collections only when they are not empty.
        /// </summary>
        private bool ShouldSerializeSelectParameters()
        {
        	return SelectParameters.Count > 0;
        }
        
        /// <summary>
        /// Gets or sets the parameters that are used when the <see cref="DbSqlDataSource.Update"/> method is called.
        /// </summary>
        /// <returns>A <see cref="ParameterCollection"/> that contains the parameters that are used when the SQL statement or stored procedure is executed.</returns>
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        public new ParameterCollection UpdateParameters
        {
            get
            {
                return base.UpdateParameters;
            }
        }

        private bool ShouldSerializeUpdateParameters()
        {
        	return UpdateParameters.Count > 0;
        }
        
        /// <summary>
        /// Gets or sets the parameters that are used when the <see cref="DbSqlDataSource.Insert"/> method is called.
        /// </summary>
        /// <returns>A <see cref="ParameterCollection"/> that contains the parameters that are used when the SQL statement or stored procedure is executed.</returns>
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        public new ParameterCollection InsertParameters
        {
            get
            {
                return base.InsertParameters;
            }
        }

        private bool ShouldSerializeInsertParameters()
        {
        	return InsertParameters.Count > 0;
        }
        
        /// <summary>
        /// Gets or sets the parameters that are used when the <see cref="DbSqlDataSource.Delete"/> method is called.
        /// </summary>
        /// <returns>A <see cref="ParameterCollection"/> that contains the parameters that are used when the SQL statement or stored procedure is executed.</returns>
        [Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        public new ParameterCollection DeleteParameters
        {
            get
            {
                return base.DeleteParameters;
            }
        }

        private bool ShouldSerializeDeleteParameters()
        {
        	return DeleteParameters.Count > 0;
        }
        
        /// <summary>
        /// Gets or sets a connection string that is specific to the provider indicated by the <see cref="DbSqlDataSource.ProviderName"/> property.
        /// </summary>
        /// <returns>A connection string that is specific to the provider specified by the <see cref="DbSqlDataSource.ProviderName"/> property.</returns>
        [Editor("Devart.Common.Design.DbSqlDataSourceConnectionStringEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DefaultValue("")]
        public override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }
            set
            {
                base.ConnectionString = value;
            }
        }

        /// <summary>
        /// Supplies the DB2-specific view that carries the paging and sorting logic.
        /// </summary>
        protected override SqlDataSourceView CreateDataSourceView(string viewName)
        {
            return new DB2DataSourceView(this, viewName, this.Context);
        }
    }
}
