/*
 * Tests of the provider's model-building side that never query data. The ForDB2* fluent methods
 * are applied to builders wrapped around internal EF Core metadata objects and read back through
 * the DB2() accessors. The provider's convention set is then inspected, and its foreign key index
 * convention is applied by hand while a shared option is toggled. Settings changed by a test are
 * restored in finally, and obsolete-member warning 618 is silenced for the whole file.
 */
#pragma warning disable 618
using System.Linq;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class ModelTests
  {
    /// <summary>
    /// The ForDB2* builder methods write the relational annotations that .DB2() reads back.
    /// </summary>
    [Fact]
    public void ForDB2BuilderMethodsSetTheDB2Metadata()
    {
      Model model = new Model();
      EntityType customer = model.AddEntityType("Customer");
      Key customerKey = customer.SetPrimaryKey(new[] { customer.AddProperty("Id", typeof(int)) });
      EntityType order = model.AddEntityType("Order");
      Property customerId = order.AddProperty("CustomerId", typeof(int));
      // CustomerId carries both an index and a foreign key to Customer's key, so each builder
      // below has metadata to act on.
      Index index = order.AddIndex(new[] { customerId });
      ForeignKey foreignKey = order.AddForeignKey(new[] { customerId }, customerKey, customer);

      new EntityTypeBuilder(order).ForDB2ToTable("ORDERS");
      // Each ForDB2Has* call returns the property builder, which lets the calls chain.
      new PropertyBuilder(customerId).ForDB2HasColumnName("CUST_ID").ForDB2HasColumnType("integer").ForDB2HasDefaultValueSql("0");
      new IndexBuilder(index).ForDB2HasName("IX_ORDERS_CUST");
      new KeyBuilder(customerKey).ForDB2HasName("PK_CUSTOMER");
      new ReferenceCollectionBuilder(foreignKey).ForDB2HasConstraintName("FK_ORDERS_CUST");

      Assert.Equal("ORDERS", order.DB2().TableName);
      Assert.Equal("CUST_ID", customerId.DB2().ColumnName);
      Assert.Equal("integer", customerId.DB2().ColumnType);
      Assert.Equal("0", customerId.DB2().DefaultValueSql);
      // Only the column name, type and default SQL were set, so the test expects the default value
      // SQL to also mark the property as generated on add.
      Assert.Equal(ValueGenerated.OnAdd, customerId.ValueGenerated);
      Assert.Equal("IX_ORDERS_CUST", index.DB2().Name);
      Assert.Equal("PK_CUSTOMER", customerKey.DB2().Name);
      Assert.Equal("FK_ORDERS_CUST", foreignKey.DB2().Name);
    }

    /// <summary>
    /// The DB2 convention set replaces the foreign key index convention by one that creates the
    /// index only while the setting asks for it, and limits names to DB2's length when all long
    /// names are truncated.
    /// </summary>
    [Fact]
    public void ConventionsFollowTheForeignKeyIndexAndNameLengthSettings()
    {
      ForeignKeyOptions foreignKeys = ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey();
      DB2EntityProviderCodeFirstConfig codeFirst = DB2EntityProviderConfig.Instance.CodeFirstOptions;
      try
      {
        // The option is set before Db2Context is created, so the conventions built below see it.
        codeFirst.TruncateAllLongNames = true;
        using (Db2Context db = new Db2Context())
        {
          ConventionSet set = db.Get<IConventionSetBuilder>().AddConventions(new ConventionSet());
          // Single requires exactly one convention on foreign key added, and it must be the
          // provider's EntityForeignKeyIndexConvention.
          ForeignKeyIndexConvention convention = Assert.IsType<EntityForeignKeyIndexConvention>(set.ForeignKeyAddedConventions.Single());
          // The same instance also handles key added.
          Assert.Same(convention, set.KeyAddedConventions.Single());
          // With all long names truncated, the identifier length limit is expected to be 128.
          Assert.Equal(128, set.ModelInitializedConventions.OfType<RelationalMaxIdentifierLengthConvention>().Single().MaxIdentifierLength);

          Model model = new Model();
          EntityType customer = model.AddEntityType("Customer");
          Key customerKey = customer.SetPrimaryKey(new[] { customer.AddProperty("Id", typeof(int)) });
          EntityType order = model.AddEntityType("Order");
          ForeignKey foreignKey = order.AddForeignKey(new[] { order.AddProperty("CustomerId", typeof(int)) }, customerKey, customer);
          // The convention reads the setting each time Apply runs, so switching it between the two
          // calls changes the result: first no index, then exactly one.
          foreignKeys.SetIndexCreation(false);
          convention.Apply(new InternalRelationshipBuilder(foreignKey));
          Assert.Empty(order.GetIndexes());
          foreignKeys.SetIndexCreation(true);
          convention.Apply(new InternalRelationshipBuilder(foreignKey));
          Assert.Single(order.GetIndexes());
        }
      }
      finally
      {
        // Both settings are put back whatever happened, because the options are shared by the
        // other tests.
        foreignKeys.SetIndexCreation(true);
        codeFirst.TruncateAllLongNames = false;
      }
    }
  }
}
