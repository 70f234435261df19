/* The Reporting Services query designer picks the designer for text and procedure commands; the
   Analysis Services schema reads the collections of an open connection. */
using System;
using System.Data;
using System.Linq;
using Devart.Data.DB2.AnalysisServices;
using Devart.Data.DB2.ReportingServices.Design;
using Devart.Data.DB2.Tests;
using Microsoft.ReportingServices.QueryDesigners;
using Xunit;
using RsCommandType = Microsoft.ReportingServices.DataProcessing.CommandType;

namespace Devart.Data.DB2.Vs.Tests
{
  public class ServicesTests
  {
    /// <summary>
    /// Carries only the text and command type that the designer is given.
    /// </summary>
    private sealed class ReportCommand : Microsoft.ReportingServices.DataProcessing.IDbCommand
    {
      public string CommandText { get; set; }
      public RsCommandType CommandType { get; set; }
    }

    [Fact]
    public void QueryDesignerInitialisesForTextAndProcedureCommands()
    {
      DB2QueryDesigner designer = new DB2QueryDesigner();
      // With no Command assigned, initialisation reports false.
      Assert.False(designer.InitializeQueryDesigner());

      designer.Command = new ReportCommand { CommandText = "SELECT 1 FROM SYSIBM.SYSDUMMY1", CommandType = RsCommandType.Text };
      // The same designer is initialised again, and DesignerKind follows the type of the latest
      // command.
      Assert.True(designer.InitializeQueryDesigner());
      Assert.Equal(QueryDesignerKind.Text, designer.DesignerKind);

      designer.Command = new ReportCommand { CommandText = "ADD_CUSTOMER", CommandType = RsCommandType.StoredProcedure };
      Assert.True(designer.InitializeQueryDesigner());
      Assert.Equal(QueryDesignerKind.StoredProcedure, designer.DesignerKind);
    }

    [Fact]
    public void SchemaReadsTheCollectionsOfAnOpenConnection()
    {
      using (DB2Schema schema = new DB2Schema())
      {
        // Before DbConnection is assigned, GetSchema throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => schema.GetSchema());
        using (DB2Connection connection = TestDb.Open())
        {
          schema.DbConnection = connection;
          DataTable collections = schema.GetSchema();
          // The parameterless call lists the metadata collections; finding a "Tables" row shows
          // the list came from the open connection.
          Assert.Contains(collections.Rows.Cast<DataRow>(), row => (string)row["CollectionName"] == "Tables");
          // Restrictions are given as database then schema SYSIBM; only the column's presence is
          // checked, so an empty result still passes.
          DataTable functions = schema.GetSchema("Functions", new[] { connection.Database, "SYSIBM" });
          Assert.True(functions.Columns.Contains("FUNCTION_NAME"));
        }
      }
    }
  }
}
