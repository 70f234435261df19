using System;
using System.Collections.Generic;
using Devart.Common;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class ScriptTests
  {
    [Fact]
    public void RunsStatementsInOrderAndContinuesPastHandledError()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = "s_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        string text = "CREATE TABLE " + table + " (v VARCHAR(30));\n"
          + "INSERT INTO " + table + " VALUES ('1');\n"
          + "INSERT INTO no_such_table VALUES ('2');\n"
          + "INSERT INTO " + table + " VALUES ('it''s; not a split');\n";
        DB2Script script = new DB2Script(text, connection);
        List<string> statements = new List<string>();
        List<string> errors = new List<string>();
        script.AddStatementHandler((s, e) => statements.Add(e.StatementText()));
        script.AddErrorHandler((s, e) => { errors.Add(e.StatementText()); e.SetHandled(true); });
        Assert.Equal(4, script.Statements().Count);
        script.Execute();
        Assert.Equal(4, statements.Count);
        Assert.Single(errors);
        Assert.Contains("no_such_table", errors[0]);
        Assert.Equal(2L, Convert.ToInt64(new DB2Command("SELECT COUNT(*) FROM " + table, connection).ExecuteScalar()));
      }
    }

    [Fact]
    public void UnhandledErrorStopsTheScript()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        DB2Script script = new DB2Script("SELECT 1 FROM SYSIBM.SYSDUMMY1; SELEC 2; SELECT 3 FROM SYSIBM.SYSDUMMY1", connection);
        int ran = 0;
        script.AddStatementHandler((s, e) => ran++);
        Assert.Throws<DB2BulkException>(() => script.Execute());
        Assert.Equal(1, ran);
      }
    }
  }
}
