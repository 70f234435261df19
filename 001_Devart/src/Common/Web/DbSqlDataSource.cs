using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web.Configuration;
using System.Security.Permissions;

namespace Devart.Common.Web
{
  //! <include path='Docs/common.xml' path='Docs/DbSqlDataSource/Class/*'/>
  public class DbSqlDataSource : SqlDataSource
  {
    private bool returnProviderSpecificTypes = false;

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSource/Constructor0/*'/>
    public DbSqlDataSource() : base()
    {
      // Original values are bound as Original_{name}, so update and delete commands must use that
      // parameter naming.
      this.OldValuesParameterFormatString = "Original_{0}";
    }

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSource/Constructor3/*'/>
    public DbSqlDataSource(string connectionString, string selectCommand) : base(connectionString, selectCommand)
    {
      this.OldValuesParameterFormatString = "Original_{0}";
    }
    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSource/Constructor4/*'/>
    public DbSqlDataSource(string providerName, string connectionString, string selectCommand) 
      : base(providerName, connectionString, selectCommand)
    {
      this.OldValuesParameterFormatString = "Original_{0}";
    }

    /// <summary>
    /// Determines how query data is paged on the database server.
    /// </summary>
    [DefaultValue(DataPagingMode.Disabled)]
    [Category("Data")]
    [Browsable(true)]
    [PersistenceMode(PersistenceMode.Attribute)]
    [Description("Determines how query data is paged on the database server.")]
    [Bindable(false)]
    public DataPagingMode DataPagingMode
    {
      // Paging lives on the default view, so reading or setting it here creates that view if
      // needed.
      get
      {
        return ((DbSqlDataSourceView)GetView(string.Empty)).Paging;
      }

      set
      {
        ((DbSqlDataSourceView)GetView(string.Empty)).Paging = value;
      }
    }

    /// <summary>
    /// Indicates whether provider-specific or common CLS-compliant values should be filled.
    /// </summary>
    [DefaultValue(false)]
    [Category("Data")]
    [Browsable(true)]
    [PersistenceMode(PersistenceMode.Attribute)]
    [Description("Indicates whether provider-specific or common CLS-compliant values should be filled.")]
    public bool ReturnProviderSpecificTypes
    {
      get
      {
        return returnProviderSpecificTypes;
      }
      set
      {
        returnProviderSpecificTypes = value;
      }
    }

  }

  //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/Class/*'/>
  public class DbSqlDataSourceView : SqlDataSourceView
  {
    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/Field[@name="Paging"]/*'/>
    public DataPagingMode Paging;

    private DbCommand recordCountCommand = null;

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/Constructor/*'/>
    protected DbSqlDataSourceView(DbSqlDataSource owner, string name, HttpContext context)
      : base(owner, name, context)
    {
    }

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/ExecuteSelect/*'/>
    protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
    {
      // The select runs first; the count command it is expected to prepare is read afterwards.
      IEnumerable result = base.ExecuteSelect(arguments);

      // In Auto mode a subclass must call SetRecordCountCommand during the select, otherwise
      // GetQueryRecordCount throws.
      if (Paging == DataPagingMode.Auto)
        arguments.TotalRowCount = GetQueryRecordCount();

      return result;
    }

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/CanRetrieveTotalRowCount/*'/>
    public override bool CanRetrieveTotalRowCount
    {
      get { return Paging != DataPagingMode.Disabled || base.CanRetrieveTotalRowCount; }
    }
    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/CanPage/*'/>
    public override bool CanPage
    {
      get { return Paging != DataPagingMode.Disabled || base.CanPage; }
    }

    //! <include path='Docs/common.xml' path='Docs/DbSqlDataSourceView/CanSort/*'/>
    public override bool CanSort
    {
      get { return Paging != DataPagingMode.Disabled || base.CanSort; }
    }

    /// <summary>
    /// Runs the prepared count query once and clears it, so each select needs a fresh command.
    /// </summary>
    private int GetQueryRecordCount()
    {
      if (recordCountCommand == null)
        throw new InvalidOperationException("Record count command was not prepared.");

      bool wasClosed = recordCountCommand.Connection.State == ConnectionState.Closed;

      // Open is called even when the connection is already open. Only a connection that was closed
      // beforehand is closed again.
      recordCountCommand.Connection.Open();

      try
      {
        using (IDataReader reader = recordCountCommand.ExecuteReader())
        {
          // The count is read as Int32 from the first column of the first row.
          if (reader.Read())
            return reader.GetInt32(0);

          throw new InvalidOperationException("Record count command does not return a result set.");
        }
      }
      finally
      {
        if (wasClosed)
          recordCountCommand.Connection.Close();

        recordCountCommand = null;
      }
    }

    protected void SetRecordCountCommand(DbCommand commmand)
    {
      recordCountCommand = commmand;
    }
  }
}
