/*
 * Database create, exists and delete on the server, and the create and delete scripts.
 */
using System.Data.Metadata.Edm;
using System.Data.Objects;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  [Collection(TestModel.Collection)]
  public class DatabaseTests
  {
    [Fact]
    public void CreateExistsDeleteAndScripts()
    {
      string suffix = TestModel.NewSuffix();
      using (ObjectContext context = TestModel.CreateContext(suffix))
      {
        string create = context.CreateDatabaseScript();
        Assert.Contains("CREATE TABLE \"EF4_DEPT_" + suffix + "\"", create);
        Assert.Contains("ADD CONSTRAINT \"FK_EMP_DEPT_" + suffix + "\" FOREIGN KEY (\"DEPT_ID\") REFERENCES \"EF4_DEPT_" + suffix + "\" (\"ID\")", create);

        StoreItemCollection store = (StoreItemCollection)context.MetadataWorkspace.GetItemCollection(DataSpace.SSpace);
        string delete = DB2EntityProviderServices.Instance.DeleteDatabaseScript("DB2 for LUW, 9.7", store);
        Assert.Contains("DROP CONSTRAINT \"FK_EMP_DEPT_" + suffix + "\"", delete);
        Assert.Contains("DROP TABLE \"EF4_EMP_" + suffix + "\"", delete);

        Assert.False(context.DatabaseExists());
        context.CreateDatabase();
        Assert.True(context.DatabaseExists());
        context.DeleteDatabase();
        Assert.False(context.DatabaseExists());
      }
    }
  }
}
