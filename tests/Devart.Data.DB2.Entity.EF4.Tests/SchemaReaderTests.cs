/*
 * The reverse-engineering schema reader: the provider's store schema definition and mapping load
 * with EF's SchemaInformation model through EF's metadata, and Entity SQL over it lists a table of
 * the database with its columns and its foreign key's columns.
 */
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Mapping;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Xml;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  [Collection(TestModel.Collection)]
  public class SchemaReaderTests
  {
    [Fact]
    public void SchemaReaderLoadsAndListsTables()
    {
      string suffix = TestModel.NewSuffix();
      using (System.Data.Objects.ObjectContext context = TestModel.CreateContext(suffix))
      {
        context.CreateDatabase();
        try
        {
          DbProviderManifest manifest = DB2EntityProviderServices.Instance.GetProviderManifest("DB2 for LUW, 9.7");
          // EF's own model of a database schema (SchemaInformation), as the schema reader loads it.
          XmlReader schemaInformation = XmlReader.Create(typeof(DbProviderServices).Assembly.GetManifestResourceStream(
            "System.Data.Resources.DbProviderServices.ConceptualSchemaDefinition.csdl"));
          EdmItemCollection conceptual = new EdmItemCollection(new[] { schemaInformation });
          StoreItemCollection store = new StoreItemCollection(new[] { manifest.GetInformation("StoreSchemaDefinition") });
          StorageMappingItemCollection mapping = new StorageMappingItemCollection(conceptual, store, new[] { manifest.GetInformation("StoreSchemaMapping") });
          MetadataWorkspace workspace = new MetadataWorkspace();
          workspace.RegisterItemCollection(conceptual);
          workspace.RegisterItemCollection(store);
          workspace.RegisterItemCollection(mapping);

          DB2Connection storeConnection = new DB2Connection(TestModel.ConnectionString);
          using (EntityConnection connection = new EntityConnection(workspace, storeConnection))
          {
            TestModel.OpenBehindLicence(storeConnection);
            connection.Open();
            EntityCommand command = connection.CreateCommand();
            command.CommandText = "SELECT c.Name, c.ColumnType.TypeName FROM SchemaInformation.TableColumns AS c " +
              "WHERE c.Parent.Name = @table ORDER BY c.Ordinal";
            command.Parameters.AddWithValue("table", "EF4_EMP_" + suffix);
            using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
            {
              var columns = new System.Collections.Generic.List<string>();
              while (reader.Read())
                columns.Add(reader.GetString(0) + " " + reader.GetString(1));
              Assert.Equal(new[] { "ID INTEGER", "NAME VARCHAR", "SALARY INTEGER", "DEPT_ID INTEGER", "HIRED TIMESTAMP" }, columns);
            }

            command = connection.CreateCommand();
            command.CommandText = "SELECT k.FromColumn.Name, k.ToColumn.Name FROM SchemaInformation.TableForeignKeys AS k " +
              "WHERE k.FromColumn.Parent.Name = @table";
            command.Parameters.AddWithValue("table", "EF4_EMP_" + suffix);
            using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
            {
              Assert.True(reader.Read());
              Assert.Equal("DEPT_ID ID", reader.GetString(0) + " " + reader.GetString(1));
              Assert.False(reader.Read());
            }
          }
        }
        finally
        {
          context.DeleteDatabase();
        }
      }
    }
  }
}
