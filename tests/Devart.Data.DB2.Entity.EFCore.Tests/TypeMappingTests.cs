/*
 * Tests the DB2 type mapper that the context supplies: the store types of some CLR types, the SQL
 * literals of a formatter built from the mapper's settings, and the `DB2Type` set on a parameter
 * the timestamp mapping creates.
 */
using System;
using System.Data.Common;
using Devart.Data.DB2;
using Microsoft.EntityFrameworkCore.Storage;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class TypeMappingTests
  {
    /// <summary>
    /// CLR types map to DB2 store types; a mapping writes literals and makes parameters that carry
    /// their DB2 type.
    /// </summary>
    [Fact]
    public void ClrTypesMapToDB2TypesLiteralsAndParameters()
    {
      using (Db2Context db = new Db2Context())
      {
        IRelationalTypeMapper mapper = db.Get<IRelationalTypeMapper>();
        Assert.Equal("integer", mapper.FindMapping(typeof(int)).StoreType);
        Assert.Equal("bigint", mapper.FindMapping(typeof(long)).StoreType);
        RelationalTypeMapping timestamp = mapper.FindMapping(typeof(DateTime));
        Assert.Equal("timestamp", timestamp.StoreType);
        // The formatter takes the mapper's `ProviderSettings`, so the context's mapper is cast to
        // `DB2TypeMapper` to reach them.
        Db2LiteralFormatter literals = new Db2LiteralFormatter(((DB2TypeMapper)mapper).ProviderSettings);
        // A single quote inside a string is written twice, so x'y becomes 'x''y'.
        Assert.Equal("'x''y'", literals.FormatObjectValue("x'y"));
        // A whole-second DateTime becomes a TIMESTAMP literal with no fraction.
        Assert.Equal("TIMESTAMP '2024-02-03 04:05:06'", literals.FormatObjectValue(new DateTime(2024, 2, 3, 4, 5, 6)));

        using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
        {
          // The mapping must create a `DB2Parameter` rather than a generic `DbParameter`.
          DB2Parameter parameter = Assert.IsAssignableFrom<DB2Parameter>(timestamp.CreateParameter(command, "p0", new DateTime(2024, 2, 3)));
          // The parameter carries `DB2Type.Timestamp` from the mapping.
          Assert.Equal(DB2Type.Timestamp, parameter.DB2Type);
        }
      }
    }
  }
}
