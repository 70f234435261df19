/*
 * Query SQL: LINQ to Entities and Entity SQL queries over the test model become DB2 SQL
 * (ToTraceString) and return the right rows; canonical functions the server cannot run are refused;
 * with DisableQuoting only names that need quotes are quoted.
 */
using System;
using System.Data.Common;
using System.Data.Objects;
using System.Linq;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  /// <summary>
  /// The model's tables, created once and filled with three employees of two departments.
  /// </summary>
  public sealed class QueryData : IDisposable
  {
    public QueryData()
    {
      Suffix = TestModel.NewSuffix();
      using (ObjectContext context = TestModel.CreateContext(Suffix))
      {
        context.CreateDatabase();
        context.ExecuteStoreCommand("INSERT INTO \"EF4_DEPT_" + Suffix + "\" VALUES (1, 'sales'), (2, 'research')");
        context.ExecuteStoreCommand("INSERT INTO \"EF4_EMP_" + Suffix + "\" VALUES (1, 'ann', 1200, 1, '2020-01-02 00:00:00'), (2, 'bob', 900, 1, '2021-03-04 00:00:00'), (3, 'cid', 1500, 2, '2019-05-06 00:00:00')");
      }
    }

    public string Suffix { get; }

    public void Dispose()
    {
      using (ObjectContext context = TestModel.CreateContext(Suffix))
        context.DeleteDatabase();
    }
  }

  [Collection(TestModel.Collection)]
  public class QueryTests : IClassFixture<QueryData>
  {
    private readonly QueryData data;

    public QueryTests(QueryData data)
    {
      this.data = data;
    }

    [Fact]
    public void LinqQueriesBecomeDb2Sql()
    {
      using (ObjectContext context = TestModel.CreateContext(data.Suffix))
      {
        ObjectSet<Emp> emps = context.CreateObjectSet<Emp>("Emps");
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");

        var page = emps.Where(e => e.Salary > 1000).OrderBy(e => e.Name).Skip(1).Take(1).Select(e => new { e.Name, e.Salary });
        string sql = ((ObjectQuery)page).ToTraceString();
        Assert.Contains("WHERE (\"Extent1\".\"SALARY\" > ", sql);
        Assert.Contains("row_number() OVER (ORDER BY \"Extent1\".\"NAME\" ASC)", sql);
        Assert.Contains("\"row_number\" > 1 AND ROWNUM <= 1", sql);
        Assert.Equal("cid", page.Single().Name);
        Assert.Equal(new[] { "bob", "cid" }, emps.OrderBy(e => e.Name).Skip(1).Select(e => e.Name).ToArray());

        var joined = from e in emps join d in depts on e.DeptId equals d.Id where d.Name == "research" select new { e.Name, Dept = d.Name };
        Assert.Contains("INNER JOIN", ((ObjectQuery)joined).ToTraceString());
        Assert.Equal("cid", joined.Single().Name);

        var totals = (from e in emps group e by e.DeptId into g orderby g.Key select new { g.Key, Count = g.Count(), Top = g.Max(x => x.Salary) }).ToList();
        Assert.Equal(new[] { 2, 1 }, totals.Select(t => t.Count));
        Assert.Equal(new[] { 1200, 1500 }, totals.Select(t => t.Top));

        var functions = emps.Where(e => e.Name.ToUpper() == "BOB").Select(e => new { Length = e.Name.Length, Capital = DB2Functions.Initcap(e.Name), Code = DB2Functions.Chr(e.DeptId + 64) });
        string functionSql = ((ObjectQuery)functions).ToTraceString();
        Assert.Contains("UPPER(", functionSql);
        Assert.Contains("INITCAP(", functionSql);
        var bob = functions.Single();
        Assert.Equal(3, bob.Length);
        Assert.Equal("Bob", bob.Capital);
        Assert.Equal("A", bob.Code);
      }
    }

    [Fact]
    public void DisableQuotingQuotesOnlyNamesThatNeedIt()
    {
      DB2EntityProviderConfig.Instance.Workarounds.DisableQuoting = true;
      try
      {
        using (ObjectContext context = TestModel.CreateContext(data.Suffix))
        {
          string sql = ((ObjectQuery)context.CreateObjectSet<Emp>("Emps").Where(e => e.Salary > 1000)).ToTraceString();
          Assert.Contains("FROM EF4_EMP_" + data.Suffix + " \"Extent1\"", sql);
          Assert.Contains("(\"Extent1\".SALARY > ", sql);
        }
      }
      finally
      {
        DB2EntityProviderConfig.Instance.Workarounds.DisableQuoting = false;
      }
    }

    [Fact]
    public void EntitySqlQueryBecomesDb2Sql()
    {
      using (ObjectContext context = TestModel.CreateContext(data.Suffix))
      {
        ObjectQuery<DbDataRecord> query = context.CreateQuery<DbDataRecord>(
          "SELECT e.Name, e.Salary FROM TestEntities.Emps AS e WHERE e.Salary BETWEEN @low AND 2000 ORDER BY e.Salary DESC",
          new ObjectParameter("low", 1000));
        string sql = query.ToTraceString();
        Assert.Contains("@low", sql);
        Assert.Contains("ORDER BY", sql);
        Assert.Equal(new[] { "cid", "ann" }, query.AsEnumerable().Select(r => (string)r[0]).ToArray());

        // With parameters written as literals, @p1 leaves @p10 whole.
        DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = true;
        try
        {
          ObjectQuery<DbDataRecord> limited = context.CreateQuery<DbDataRecord>(
            "SELECT e.Name FROM TestEntities.Emps AS e WHERE e.Salary > @p10 ORDER BY e.Name LIMIT @p1",
            new ObjectParameter("p1", 2), new ObjectParameter("p10", 1000));
          Assert.Equal(new[] { "ann", "cid" }, limited.AsEnumerable().Select(r => (string)r[0]).ToArray());
        }
        finally
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = false;
        }
        // A timestamp literal keeps its fraction of a millisecond.
        Assert.Equal(new[] { "ann", "cid" }, context.CreateQuery<string>(
          "SELECT VALUE e.Name FROM TestEntities.Emps AS e WHERE e.Hired < DATETIME'2020-01-02 00:00:00.0005' ORDER BY e.Name").ToArray());
        // A null Byte parameter stays NULL.
        Assert.Equal(3, context.CreateQuery<string>("SELECT VALUE e.Name FROM TestEntities.Emps AS e WHERE @b IS NULL",
          new ObjectParameter("b", typeof(byte))).Count());
      }
    }

    [Fact]
    public void UnsupportedQueriesAreRefused()
    {
      using (ObjectContext context = TestModel.CreateContext(data.Suffix))
      {
        ObjectSet<Emp> emps = context.CreateObjectSet<Emp>("Emps");
        // DB2 has no REVERSE, and no APPLY for a correlated sub-query in FROM.
        Exception reverse = Assert.ThrowsAny<Exception>(() => ((ObjectQuery)emps.Select(e => e.Name.Reverse())).ToTraceString());
        Assert.IsType<NotSupportedException>(reverse.GetBaseException());
        var apply = emps.Select(e => new { e.Name, First = emps.Where(x => x.DeptId == e.DeptId).OrderBy(x => x.Name).Take(1) });
        Exception applyError = Assert.ThrowsAny<Exception>(() => ((ObjectQuery)apply).ToTraceString());
        Assert.IsType<NotSupportedException>(applyError.GetBaseException());
      }
    }
  }
}
