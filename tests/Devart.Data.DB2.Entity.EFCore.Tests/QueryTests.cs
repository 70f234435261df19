/*
 * Tests that build EF Core relational query expressions by hand, let the provider's SQL generator
 * turn them into text, and run that text on a live DB2 connection, checking both SQL fragments and
 * the rows read back. Tables come from TestDb.CreateTable and are filled with literal INSERTs. The
 * metadata entity types exist only so that each ColumnExpression has a property. Method and member
 * calls are turned into SQL by the provider's translators, which are resolved from Db2Context, so
 * one assertion covers both translation and generation.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Remotion.Linq.Clauses;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class QueryTests
  {
    /// <summary>
    /// Generates text with the default generator and an empty parameter dictionary. The trees below
    /// hold only constants, so no parameter values are needed.
    /// </summary>
    private static string Sql(Db2Context db, SelectExpression select) =>
      db.Get<IQuerySqlGeneratorFactory>().CreateDefault(select).GenerateSql(new Dictionary<string, object>()).CommandText;

    /// <summary>
    /// The DB2 SQL generator writes a select with filter, projection, join, order and paging,
    /// and the statement runs.
    /// </summary>
    [Fact]
    public void SelectExpressionBecomesDB2Sql()
    {
      using (Db2Context db = new Db2Context())
      {
        string parents = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" varchar(20)");
        string children = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"ParentId\" integer");
        TestDb.Execute(db.Connection, "INSERT INTO " + parents + " VALUES (1, 'one'), (2, 'two'), (3, NULL)");
        TestDb.Execute(db.Connection, "INSERT INTO " + children + " VALUES (10, 1), (20, 2), (30, 2)");

        // Child is added to the same model as Parent through parent.Model.
        EntityType parent = new Model().AddEntityType("Parent");
        Property parentId = parent.AddProperty("Id", typeof(int));
        Property parentName = parent.AddProperty("Name", typeof(string));
        EntityType child = parent.Model.AddEntityType("Child");
        Property childId = child.AddProperty("Id", typeof(int));
        Property childParentId = child.AddProperty("ParentId", typeof(int));

        // No query model is passed, because the select is built up by the calls that follow.
        SelectExpression select = db.Get<ISelectExpressionFactory>().Create(null);
        TableExpression p = new TableExpression(parents, null, "p", null);
        TableExpression c = new TableExpression(children, null, "c", null);
        select.AddTable(p);
        InnerJoinExpression join = select.AddInnerJoin(c);
        join.Predicate = Expression.Equal(new ColumnExpression("Id", parentId, p), new ColumnExpression("ParentId", childParentId, c));
        ColumnExpression name = new ColumnExpression("Name", parentName, p);
        select.AddToProjection(name);
        select.AddToProjection(new ColumnExpression("Id", childId, c));
        // Joined rows are (one,10), (two,20) and (two,30). The filter Id > 10 keeps the last two,
        // the descending order puts (two,30) first, and the limit keeps only that row.
        select.AddToPredicate(Expression.GreaterThan(new ColumnExpression("Id", childId, c), Expression.Constant(10)));
        select.AddToOrderBy(new Ordering(new ColumnExpression("Id", childId, c), OrderingDirection.Desc));
        // A constant limit of 1 is expected to come out as DB2's FETCH FIRST 1 ROWS ONLY.
        select.Limit = Expression.Constant(1);

        string sql = Sql(db, select);
        Assert.Contains("FETCH FIRST 1 ROWS ONLY", sql);
        using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
        {
          command.CommandText = sql;
          using (DbDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal("two", reader.GetString(0));
            Assert.Equal(30, reader.GetInt32(1));
            Assert.False(reader.Read());
          }
        }
      }
    }

    /// <summary>
    /// String.Substring's zero-based start becomes DB2's one-based one once.
    /// </summary>
    [Fact]
    public void SubstringStartsAtTheZeroBasedPosition()
    {
      using (Db2Context db = new Db2Context())
      {
        string items = TestDb.CreateTable(db.Connection, "\"Name\" varchar(20)");
        TestDb.Execute(db.Connection, "INSERT INTO " + items + " VALUES ('velorum')");
        EntityType item = new Model().AddEntityType("Item");
        SelectExpression select = db.Get<ISelectExpressionFactory>().Create(null);
        TableExpression t = new TableExpression(items, null, "t", null);
        select.AddTable(t);
        ColumnExpression name = new ColumnExpression("Name", item.AddProperty("Name", typeof(string)), t);
        // Substring(0, 3) of 'velorum' must give 'vel'. If the start were shifted to one-based
        // twice, it would begin at 2 and give 'elo'.
        select.AddToProjection(db.Get<ICompositeMethodCallTranslator>().Translate(Expression.Call(name, typeof(string).GetMethod("Substring", new[] { typeof(int), typeof(int) }), Expression.Constant(0), Expression.Constant(3)), item.Model));
        using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
        {
          command.CommandText = Sql(db, select);
          Assert.Equal("vel", command.ExecuteScalar());
        }
      }
    }

    /// <summary>
    /// CASE, canonical and DB2 functions, LIKE, IN and comparisons with null become DB2 SQL that
    /// runs: the null comparison is written as IS NULL.
    /// </summary>
    [Fact]
    public void ExpressionsBecomeDB2Sql()
    {
      using (Db2Context db = new Db2Context())
      {
        string items = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" varchar(20)");
        // The filter below keeps id 2 ('banana', which contains 'an' and is in 1, 2) and id 3
        // (NULL name). 'apple' and 'cherry' have no 'an'.
        TestDb.Execute(db.Connection, "INSERT INTO " + items + " VALUES (1, 'apple'), (2, 'banana'), (3, NULL), (4, 'cherry')");
        EntityType item = new Model().AddEntityType("Item");
        Property id = item.AddProperty("Id", typeof(int));
        Property nameProperty = item.AddProperty("Name", typeof(string));

        SelectExpression select = db.Get<ISelectExpressionFactory>().Create(null);
        TableExpression t = new TableExpression(items, null, "t", null);
        select.AddTable(t);
        ColumnExpression name = new ColumnExpression("Name", nameProperty, t);
        ColumnExpression key = new ColumnExpression("Id", id, t);
        ICompositeMethodCallTranslator methods = db.Get<ICompositeMethodCallTranslator>();
        Expression upper = methods.Translate(Expression.Call(name, typeof(string).GetMethod("ToUpper", Type.EmptyTypes)), item.Model);
        // Length is a property, so it goes through the member translator, not the method call
        // translator.
        Expression length = db.Get<IMemberTranslator>().Translate(Expression.Property(name, "Length"));
        // DB2Functions has overloads of Acos, so the double? one is picked by its parameter type.
        Expression acos = methods.Translate(Expression.Call(typeof(DB2Functions).GetMethod("Acos", new[] { typeof(double?) }), Expression.Constant(1.0, typeof(double?))), item.Model);
        select.AddToProjection(length);
        select.AddToProjection(acos);
        select.AddToProjection(new CaseExpression(new[] { new CaseWhenClause(new IsNullExpression(name), Expression.Constant("none")) }, upper));
        select.AddToPredicate(Expression.OrElse(
          Expression.AndAlso(new LikeExpression(name, Expression.Constant("%an%")), new InExpression(key, new Expression[] { Expression.Constant(1), Expression.Constant(2) })),
          new IsNullExpression(name)));
        select.AddToOrderBy(new Ordering(key, OrderingDirection.Asc));

        string sql = Sql(db, select);
        // The constant 1.0 is expected to be written as ACOS(1).
        Assert.StartsWith("SELECT LENGTH(\"t\".\"Name\"), ACOS(1), CASE", sql);
        Assert.Contains("ELSE UPPER(\"t\".\"Name\")", sql);
        Assert.Contains("WHERE ((\"t\".\"Name\" LIKE '%an%') AND (\"t\".\"Id\" IN (1, 2))) OR (\"t\".\"Name\" IS NULL)", sql);
        using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
        {
          command.CommandText = sql;
          using (DbDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            // Row 2: LENGTH('banana') is 6, ACOS(1) is 0, and the CASE gives UPPER('banana').
            Assert.Equal(6, Convert.ToInt32(reader.GetValue(0)));
            Assert.Equal(0.0, Convert.ToDouble(reader.GetValue(1)));
            Assert.Equal("BANANA", reader.GetString(2));
            Assert.True(reader.Read());
            // Row 3: the length of a NULL name is NULL, and the CASE takes its 'none' branch.
            Assert.True(reader.IsDBNull(0));
            Assert.Equal("none", reader.GetString(2));
            Assert.False(reader.Read());
          }
        }

        // An underscore of the searched text matches only itself; CHR takes a character code, and
        // ASIN of a decimal reads as the double the server returns.
        TestDb.Execute(db.Connection, "INSERT INTO " + items + " VALUES (5, 'b_x'), (6, 'bax')");
        // The table expression t is reused in a second select over the same table, which now holds
        // six rows.
        SelectExpression search = db.Get<ISelectExpressionFactory>().Create(null);
        search.AddTable(t);
        // For the one matching row, id 5, CHR(5 + 60) is CHR(65), which is 'A'.
        search.AddToProjection(methods.Translate(Expression.Call(typeof(DB2Functions).GetMethod("Chr", new[] { typeof(int?) }), Expression.Convert(Expression.Add(key, Expression.Constant(60)), typeof(int?))), item.Model));
        Expression asin = methods.Translate(Expression.Call(typeof(DB2Functions).GetMethod("Asin", new[] { typeof(decimal?) }), Expression.Constant(0.5m, typeof(decimal?))), item.Model);
        search.AddToProjection(asin);
        // Were the underscore a wildcard, 'b_' would also match 'bax' and the 'ba' in 'banana'.
        // Only 'b_x' is expected to match.
        search.AddToPredicate(methods.Translate(Expression.Call(name, typeof(string).GetMethod("Contains", new[] { typeof(string) }), Expression.Constant("b_")), item.Model));
        using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
        {
          command.CommandText = Sql(db, search);
          using (DbDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal("A", reader.GetString(0));
            // The column type the server returns must equal the non-nullable form of the
            // translated expression's type.
            Assert.Equal(reader.GetFieldType(1), Nullable.GetUnderlyingType(asin.Type));
            Assert.False(reader.Read());
          }
        }
      }
    }
  }
}
