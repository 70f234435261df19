/*
 * The small model the EF tests run on (departments and employees, CSDL/SSDL/MSL of its own with
 * table names unique to the run), an ObjectContext over it, and the store connection opened behind
 * the licence check (through the provider's post-check step ConnectionOptions.OpenInternal).
 */
using System;
using System.Data.EntityClient;
using System.Data.Mapping;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.IO;
using System.Reflection;
using System.Xml;
using Devart.Common;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class Dept
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public int? Budget { get; set; }
  }

  public class Emp
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public int Salary { get; set; }
    public int DeptId { get; set; }
    public DateTime Hired { get; set; }
  }

  [CollectionDefinition(TestModel.Collection)]
  public class DatabaseCollection
  {
  }

  internal static class TestModel
  {
    public const string Collection = "database";

    public static string ConnectionString =>
      Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
      ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

    private const string Csdl = @"<Schema Namespace='TestModel' Alias='Self' xmlns='http://schemas.microsoft.com/ado/2008/09/edm' xmlns:annotation='http://schemas.microsoft.com/ado/2009/02/edm/annotation'>
  <EntityContainer Name='TestEntities'>
    <EntitySet Name='Depts' EntityType='TestModel.Dept' />
    <EntitySet Name='Emps' EntityType='TestModel.Emp' />
    <AssociationSet Name='EmpDept' Association='TestModel.EmpDept'><End Role='Dept' EntitySet='Depts' /><End Role='Emp' EntitySet='Emps' /></AssociationSet>
  </EntityContainer>
  <EntityType Name='Dept'><Key><PropertyRef Name='Id' /></Key>
    <Property Name='Id' Type='Int32' Nullable='false' />
    <Property Name='Name' Type='String' Nullable='false' MaxLength='50' Unicode='false' ConcurrencyMode='Fixed' />
    <Property Name='Budget' Type='Int32' Nullable='true' />
  </EntityType>
  <EntityType Name='Emp'><Key><PropertyRef Name='Id' /></Key>
    <Property Name='Id' Type='Int32' Nullable='false' />
    <Property Name='Name' Type='String' Nullable='false' MaxLength='50' Unicode='false' />
    <Property Name='Salary' Type='Int32' Nullable='false' />
    <Property Name='DeptId' Type='Int32' Nullable='false' />
    <Property Name='Hired' Type='DateTime' Nullable='false' />
  </EntityType>
  <Association Name='EmpDept'>
    <End Role='Dept' Type='TestModel.Dept' Multiplicity='1' />
    <End Role='Emp' Type='TestModel.Emp' Multiplicity='*' />
    <ReferentialConstraint><Principal Role='Dept'><PropertyRef Name='Id' /></Principal><Dependent Role='Emp'><PropertyRef Name='DeptId' /></Dependent></ReferentialConstraint>
  </Association>
</Schema>";

    private const string Ssdl = @"<Schema Namespace='TestModel.Store' Alias='Self' Provider='Devart.Data.DB2' ProviderManifestToken='DB2 for LUW, 9.7' xmlns='http://schemas.microsoft.com/ado/2009/02/edm/ssdl'>
  <EntityContainer Name='TestStore'>
    <EntitySet Name='DEPT' EntityType='TestModel.Store.DEPT' Table='EF4_DEPT_{0}' />
    <EntitySet Name='EMP' EntityType='TestModel.Store.EMP' Table='EF4_EMP_{0}' />
    <AssociationSet Name='FK_EMP_DEPT_{0}' Association='TestModel.Store.FK_EMP_DEPT'><End Role='DEPT' EntitySet='DEPT' /><End Role='EMP' EntitySet='EMP' /></AssociationSet>
  </EntityContainer>
  <EntityType Name='DEPT'><Key><PropertyRef Name='ID' /></Key>
    <Property Name='ID' Type='integer' Nullable='false' />
    <Property Name='NAME' Type='varchar' Nullable='false' MaxLength='50' />
    <Property Name='BUDGET' Type='integer' Nullable='true' DefaultValue='7' />
  </EntityType>
  <EntityType Name='EMP'><Key><PropertyRef Name='ID' /></Key>
    <Property Name='ID' Type='integer' Nullable='false' />
    <Property Name='NAME' Type='varchar' Nullable='false' MaxLength='50' />
    <Property Name='SALARY' Type='integer' Nullable='false' />
    <Property Name='DEPT_ID' Type='integer' Nullable='false' />
    <Property Name='HIRED' Type='timestamp' Nullable='false' />
  </EntityType>
  <Association Name='FK_EMP_DEPT'>
    <End Role='DEPT' Type='TestModel.Store.DEPT' Multiplicity='1' />
    <End Role='EMP' Type='TestModel.Store.EMP' Multiplicity='*' />
    <ReferentialConstraint><Principal Role='DEPT'><PropertyRef Name='ID' /></Principal><Dependent Role='EMP'><PropertyRef Name='DEPT_ID' /></Dependent></ReferentialConstraint>
  </Association>
</Schema>";

    private const string Msl = @"<Mapping Space='C-S' xmlns='http://schemas.microsoft.com/ado/2008/09/mapping/cs'>
  <EntityContainerMapping StorageEntityContainer='TestStore' CdmEntityContainer='TestEntities'>
    <EntitySetMapping Name='Depts'><EntityTypeMapping TypeName='TestModel.Dept'><MappingFragment StoreEntitySet='DEPT'>
      <ScalarProperty Name='Id' ColumnName='ID' /><ScalarProperty Name='Name' ColumnName='NAME' /><ScalarProperty Name='Budget' ColumnName='BUDGET' />
    </MappingFragment></EntityTypeMapping></EntitySetMapping>
    <EntitySetMapping Name='Emps'><EntityTypeMapping TypeName='TestModel.Emp'><MappingFragment StoreEntitySet='EMP'>
      <ScalarProperty Name='Id' ColumnName='ID' /><ScalarProperty Name='Name' ColumnName='NAME' /><ScalarProperty Name='Salary' ColumnName='SALARY' />
      <ScalarProperty Name='DeptId' ColumnName='DEPT_ID' /><ScalarProperty Name='Hired' ColumnName='HIRED' />
    </MappingFragment></EntityTypeMapping></EntitySetMapping>
  </EntityContainerMapping>
</Mapping>";

    private static XmlReader Reader(string xml)
    {
      return XmlReader.Create(new StringReader(xml));
    }

    /// <summary>
    /// The model's metadata with its store tables named after the given suffix.
    /// </summary>
    public static MetadataWorkspace Workspace(string suffix)
    {
      EdmItemCollection edm = new EdmItemCollection(new[] { Reader(Csdl) });
      StoreItemCollection store = new StoreItemCollection(new[] { Reader(string.Format(Ssdl, suffix)) });
      StorageMappingItemCollection mapping = new StorageMappingItemCollection(edm, store, new[] { Reader(Msl) });
      MetadataWorkspace workspace = new MetadataWorkspace();
      workspace.RegisterItemCollection(edm);
      workspace.RegisterItemCollection(store);
      workspace.RegisterItemCollection(mapping);
      workspace.RegisterItemCollection(new ObjectItemCollection());
      workspace.LoadFromAssembly(typeof(Dept).Assembly);
      return workspace;
    }

    /// <summary>
    /// Opens a store connection behind the licence check.
    /// </summary>
    public static void OpenBehindLicence(DB2Connection connection)
    {
      MethodInfo open = typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      try
      {
        open.Invoke(connection, null);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
    }

    /// <summary>
    /// An ObjectContext over the model whose connection stays open (EF does not reopen it).
    /// </summary>
    public static ObjectContext CreateContext(string suffix)
    {
      DB2Connection store = new DB2Connection(ConnectionString);
      EntityConnection connection = new EntityConnection(Workspace(suffix), store);
      OpenBehindLicence(store);
      connection.Open();
      ObjectContext context = new ObjectContext(connection);
      context.DefaultContainerName = "TestEntities";
      return context;
    }

    public static string NewSuffix()
    {
      return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
    }
  }
}
