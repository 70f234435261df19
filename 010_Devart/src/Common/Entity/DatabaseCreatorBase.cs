/*
 * Creates, checks and deletes the store schema of a model (DbProviderServices' CreateDatabase,
 * DatabaseExists, DeleteDatabase and the scripts): turns the entity sets and associations of a
 * StoreItemCollection into schema steps, lets the dialect's SqlGeneratorBase write the statements
 * and runs them on the connection or returns them as a script.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  internal abstract class DatabaseCreatorBase
  {
    private const string StoreGeneratedPatternName = "StoreGeneratedPattern";

    private readonly StoreItemCollection storeItemCollection;
    private readonly DbConnection connection;
    private readonly int? commandTimeout;
    private readonly ProviderManifest providerManifest;
    private readonly List<SchemaStep> executionList = new List<SchemaStep>();
    private readonly Dictionary<EntitySet, ObjectCollection> tables = new Dictionary<EntitySet, ObjectCollection>();
    private ProviderCapabilities capabilities;
    private SchemaTaskProvider taskProvider;

    protected DatabaseCreatorBase(StoreItemCollection storeItemCollection, DbConnection connection, int? commandTimeout, ProviderManifest providerManifest)
    {
      if (storeItemCollection == null)
        throw new ArgumentNullException("storeItemCollection");
      this.storeItemCollection = storeItemCollection;
      this.connection = connection;
      this.commandTimeout = commandTimeout;
      this.providerManifest = providerManifest;
    }

    #region Dialect members

    protected abstract DbDataTable CreateDataTable();
    protected abstract string BuildTableCountQuery(IEnumerable<EntitySet> entitySets, bool forAll);
    protected abstract void ClearSchemaCache();
    protected abstract List<string> ListSchemaNames();
    protected abstract string GetCreatingSchemasDescription();
    protected abstract string GetDeletingSchemasDescription();
    public abstract string GetDeletingSchemaObjectsDescription();
    protected abstract void DeleteTables(List<string> schemaNames);
    protected abstract string NormalizeName(string name);
    protected abstract string DenormalizeName(string name);
    protected abstract ProviderCapabilities CreateCommandBuilder();
    protected abstract RestrictionSet CreateRestrictionSet();
    protected abstract SqlGeneratorBase CreateObjectFactory();
    protected abstract SchemaProviderBase CreateSchemaProvider();
    protected abstract DbObjectBase GetDefaultOptions();
    protected abstract DbActionFactory GetTypeMapper();

    internal abstract bool DatabaseExists();

    /// <summary>
    /// True when a foreign key can be created on the table (a dialect rejects some column types).
    /// </summary>
    protected virtual bool IsSupported(TableSpec tableSpec, ObjectCollection table)
    {
      return true;
    }

    #endregion

    #region Public operations

    /// <summary>
    /// Creates the model's schemas, tables and foreign keys on the connection.
    /// </summary>
    public void CreateDatabase()
    {
      Execute(BuildCreateSteps());
    }

    public string CreateDatabase_Script()
    {
      return ToScript(BuildCreateSteps());
    }

    /// <summary>
    /// Deletes what the model created; with DeleteDatabaseBehaviour.AllSchemaObjects or Schema the
    /// whole content (or the schemas themselves) of the model's schemas goes.
    /// </summary>
    public void DeleteDatabase()
    {
      Execute(BuildDeleteSteps());
    }

    public string DeleteDatabase_Script()
    {
      return ToScript(BuildDeleteSteps());
    }

    #endregion

    #region Steps

    private List<SchemaStep> BuildCreateSteps()
    {
      executionList.Clear();
      tables.Clear();
      List<EntitySet> sets = GetModelSets();
      List<string> modelSchemas = GetModelSchemaNames(sets).ToList();
      if (ShouldCreateSchemas() && modelSchemas.Count > 0)
      {
        // On a connection only the schemas the server lacks are created; a script creates them all.
        List<string> existing = connection == null ? new List<string>() : ListSchemaNames();
        foreach (string schemaName in modelSchemas.Where(n => !existing.Contains(n, StringComparer.OrdinalIgnoreCase)))
        {
          DbColumnNode step = GetTypeMapper().CreateTypeNode();
          step.SetSchemaName(NormalizeName(schemaName));
          step.SetName(NormalizeName(schemaName));
          ExecutionList.Add(step);
        }
      }
      foreach (EntitySet entitySet in sets)
        CreateEntitySet(entitySet);
      foreach (AssociationSet associationSet in GetAssociationSets())
        CreateForeignKey(associationSet);
      return new List<SchemaStep>(executionList);
    }

    private List<SchemaStep> BuildDeleteSteps()
    {
      executionList.Clear();
      List<EntitySet> sets = GetModelSets();
      DeleteDatabaseBehaviour behaviour = EntityProviderConfig.GetCurrent().GetDatabaseScript().GetDeleteDatabaseBehaviour();
      if (behaviour == DeleteDatabaseBehaviour.AllSchemaObjects || behaviour == DeleteDatabaseBehaviour.Schema)
      {
        List<string> schemaNames = GetModelSchemaNames(sets).ToList();
        if (behaviour == DeleteDatabaseBehaviour.Schema)
          DropSchemas(schemaNames);
        else
          DeleteTables(schemaNames);
        return new List<SchemaStep>(executionList);
      }
      // Foreign keys go first so that the tables can be dropped in any order.
      foreach (AssociationSet associationSet in GetAssociationSets())
      {
        ReferentialConstraint constraint = associationSet.ElementType.ReferentialConstraints.FirstOrDefault();
        if (constraint == null)
          continue;
        EntitySet dependent = GetEnd(associationSet, constraint.ToRole);
        if (dependent == null)
          continue;
        DbProcedureNode step = GetTypeMapper().CreateCheckConstraintNode();
        step.SetTableName2(GetTableName(dependent));
        step.SetName(NormalizeName(associationSet.Name));
        ExecutionList.Add(step);
      }
      foreach (EntitySet entitySet in sets)
      {
        DbTableNode step = DBActionProvider.CreateDeleteTableTask();
        step.SetAlias(GetTableName(entitySet));
        ExecutionList.Add(step);
      }
      return new List<SchemaStep>(executionList);
    }

    /// <summary>
    /// Adds the CREATE TABLE step of an entity set: columns with their store types, nullability,
    /// identity, and the primary key.
    /// </summary>
    protected virtual void CreateEntitySet(EntitySet entitySet)
    {
      ObjectCollection table = GetDefaultOptions().CreateTable();
      table.SetName(GetTableName(entitySet));
      table.SchemaName = GetSchemaName(entitySet);
      table.TableName = GetObjectName(entitySet);
      foreach (EdmProperty property in entitySet.ElementType.Properties)
      {
        StoreColumn column = GetDefaultOptions().CreateColumn();
        column.SetName(NormalizeName(property.Name));
        column.ServerType = GetStoreTypeText(property.TypeUsage);
        column.IsNullable = property.Nullable;
        column.IsIdentity = GetStoreGeneratedPattern(property) == "Identity";
        table.GetColumns().Add(column);
      }
      if (entitySet.ElementType.KeyMembers.Count > 0)
      {
        PrimaryKeyDefinition primaryKey = GetDefaultOptions().CreatePrimaryKey();
        primaryKey.TableName = table.GetName();
        foreach (EdmMember key in entitySet.ElementType.KeyMembers)
          primaryKey.GetColumns().Add(NormalizeName(key.Name));
        table.SetPrimaryKey(primaryKey);
      }
      tables[entitySet] = table;
      TableNode step = GetTypeMapper().CreateTableNode();
      step.Table = table;
      step.SetTableName2(table.GetName());
      ExecutionList.Add(step);
    }

    /// <summary>
    /// Hook for the objects a dialect creates beside a table; the tables' own objects (keys) are
    /// written with the table.
    /// </summary>
    protected void AddEntitySetObjects(EntitySet entitySet)
    {
    }

    private void CreateForeignKey(AssociationSet associationSet)
    {
      ReferentialConstraint constraint = associationSet.ElementType.ReferentialConstraints.FirstOrDefault();
      if (constraint == null)
        return;
      EntitySet principal = GetEnd(associationSet, constraint.FromRole);
      EntitySet dependent = GetEnd(associationSet, constraint.ToRole);
      if (principal == null || dependent == null)
        return;
      TableSpec foreignKey = GetDefaultOptions().CreateForeignKey();
      foreignKey.Name = NormalizeName(associationSet.Name);
      foreignKey.TableName = GetTableName(dependent);
      foreignKey.ReferencedTable = GetTableName(principal);
      foreach (EdmProperty property in constraint.ToProperties)
        foreignKey.GetColumns().Add(NormalizeName(property.Name));
      foreach (EdmProperty property in constraint.FromProperties)
        foreignKey.GetReferencedColumns().Add(NormalizeName(property.Name));
      foreignKey.DeleteAction = constraint.FromRole.DeleteBehavior == OperationAction.Cascade
        ? ScriptStatementKind.AlterTable
        : ScriptStatementKind.CreateTable;
      foreignKey.UpdateAction = ScriptStatementKind.CreateTable;
      ObjectCollection table;
      if (tables.TryGetValue(dependent, out table))
      {
        // Names in the spec are quoted; the dialect compares them with the table's column names.
        if (!IsSupported(foreignKey, table))
          return;
      }
      ForeignKeyNode step = GetTypeMapper().CreateForeignKeyNode();
      step.ForeignKey = foreignKey;
      step.SetTableName2(foreignKey.TableName);
      ExecutionList.Add(step);
    }

    private static EntitySet GetEnd(AssociationSet associationSet, RelationshipEndMember role)
    {
      foreach (AssociationSetEnd end in associationSet.AssociationSetEnds)
        if (end.CorrespondingAssociationEndMember == role)
          return end.EntitySet;
      return null;
    }

    /// <summary>
    /// Drops the given schemas with all their objects.
    /// </summary>
    protected virtual void DropSchemas(List<string> schemaNames)
    {
      DeleteSchemas(schemaNames);
    }

    protected void DeleteSchemas(List<string> schemaNames)
    {
      DeleteTables(schemaNames);
      foreach (string schemaName in schemaNames)
      {
        SynonymNode step = GetTypeMapper().CreateSynonymNode();
        step.SetName(NormalizeName(schemaName));
        ExecutionList.Add(step);
      }
    }

    /// <summary>
    /// Drops the foreign keys that point into the given schemas (read from the connection).
    /// </summary>
    protected void DeleteForeignKeys(List<string> schemaNames)
    {
      if (connection == null)
        return;
      foreach (AssociationSet associationSet in GetAssociationSets())
      {
        ReferentialConstraint constraint = associationSet.ElementType.ReferentialConstraints.FirstOrDefault();
        if (constraint == null)
          continue;
        EntitySet dependent = GetEnd(associationSet, constraint.ToRole);
        if (dependent == null || !schemaNames.Contains(GetSchemaName(dependent) ?? string.Empty))
          continue;
        DbProcedureNode step = GetTypeMapper().CreateCheckConstraintNode();
        step.SetTableName2(GetTableName(dependent));
        step.SetName(NormalizeName(associationSet.Name));
        ExecutionList.Add(step);
      }
    }

    /// <summary>
    /// True when the model's schemas are created with the tables.
    /// </summary>
    protected virtual bool ShouldCreateSchemas()
    {
      return true;
    }

    #endregion

    #region Model

    protected List<EntitySet> GetModelSets()
    {
      List<EntitySet> result = new List<EntitySet>();
      foreach (EntityContainer container in storeItemCollection.GetItems<EntityContainer>())
        result.AddRange(container.BaseEntitySets.OfType<EntitySet>().Where(s => GetDefiningQuery(s) == null));
      return result;
    }

    private List<AssociationSet> GetAssociationSets()
    {
      List<AssociationSet> result = new List<AssociationSet>();
      foreach (EntityContainer container in storeItemCollection.GetItems<EntityContainer>())
        result.AddRange(container.BaseEntitySets.OfType<AssociationSet>());
      return result;
    }

    private IEnumerable<string> GetModelSchemaNames(IEnumerable<EntitySet> sets)
    {
      return sets.Select(s => GetSchemaName(s)).Where(s => !string.IsNullOrEmpty(s)).Distinct();
    }

    private static string GetMetadataValue(MetadataItem item, string name)
    {
      MetadataProperty property;
      if (item.MetadataProperties.TryGetValue(name, false, out property) && property.Value != null)
        return property.Value as string;
      return null;
    }

    private static string GetDefiningQuery(EntitySet entitySet)
    {
      return GetMetadataValue(entitySet, "DefiningQuery");
    }

    /// <summary>
    /// The StoreGeneratedPattern facet of a store column (Identity, Computed or None).
    /// </summary>
    private static string GetStoreGeneratedPattern(EdmProperty property)
    {
      Facet facet;
      if (property.TypeUsage.Facets.TryGetValue(StoreGeneratedPatternName, false, out facet) && facet.Value != null)
        return facet.Value.ToString();
      return null;
    }

    /// <summary>
    /// The schema of an entity set (the SSDL Schema attribute), null when the model gives none.
    /// </summary>
    protected string GetSchemaName(EntitySet entitySet)
    {
      string schema = GetMetadataValue(entitySet, "Schema");
      if (string.IsNullOrEmpty(schema))
        return null;
      return schema;
    }

    /// <summary>
    /// The table name of an entity set: the SSDL Table attribute or the set name.
    /// </summary>
    protected string GetObjectName(EntitySet entitySet)
    {
      string table = GetMetadataValue(entitySet, "Table");
      return string.IsNullOrEmpty(table) ? entitySet.Name : table;
    }

    private string GetTableName(EntitySet entitySet)
    {
      string schema = GetSchemaName(entitySet);
      string table = NormalizeName(GetObjectName(entitySet));
      return string.IsNullOrEmpty(schema) ? table : NormalizeName(schema) + "." + table;
    }

    /// <summary>
    /// The store type with its length or precision facets, e.g. varchar(50) or decimal(10,2).
    /// </summary>
    private static string GetStoreTypeText(TypeUsage typeUsage)
    {
      string name = typeUsage.EdmType.Name;
      Facet facet;
      if (typeUsage.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value != null && !facet.IsUnbounded
          && facet.Description != null && !facet.Description.IsConstant)
        return name + "(" + Convert.ToString(facet.Value, System.Globalization.CultureInfo.InvariantCulture) + ")";
      Facet scale;
      if (typeUsage.Facets.TryGetValue("Precision", false, out facet) && facet.Value != null
          && facet.Description != null && !facet.Description.IsConstant)
      {
        if (typeUsage.Facets.TryGetValue("Scale", false, out scale) && scale.Value != null)
          return name + "(" + facet.Value + "," + scale.Value + ")";
        return name + "(" + facet.Value + ")";
      }
      return name;
    }

    #endregion

    #region Execution

    protected List<SchemaStep> ExecutionList
    {
      get { return executionList; }
    }

    protected SchemaTaskProvider DBActionProvider
    {
      get
      {
        if (taskProvider == null)
          taskProvider = new SchemaTaskProvider(GetTypeMapper());
        return taskProvider;
      }
    }

    private string ToScript(List<SchemaStep> steps)
    {
      TransientErrorDetectorBase script = CreateObjectFactory().BuildScript(steps);
      StringBuilder text = new StringBuilder();
      foreach (ScriptStatement statement in script.Statements)
      {
        text.Append(statement.Text);
        text.AppendLine(";");
        text.AppendLine();
      }
      return text.ToString();
    }

    /// <summary>
    /// Runs the statements; an error whose code the statement lists as ignorable (such as an
    /// object that is not there on DROP) does not stop the run.
    /// </summary>
    private void Execute(List<SchemaStep> steps)
    {
      if (connection == null)
        throw new InvalidOperationException("The connection is not set.");
      TransientErrorDetectorBase script = CreateObjectFactory().BuildScript(steps);
      bool opened = OpenConnection();
      try
      {
        foreach (ScriptStatement statement in script.Statements)
        {
          using (DbCommand command = CreateCommand(statement.Text))
          {
            try
            {
              command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
              if (!script.IsIgnorable(statement, ex))
                throw;
            }
          }
        }
      }
      finally
      {
        if (opened)
          connection.Close();
      }
    }

    private bool OpenConnection()
    {
      if (connection.State == ConnectionState.Open)
        return false;
      connection.Open();
      return true;
    }

    private DbCommand CreateCommand(string sql)
    {
      DbCommand command = connection.CreateCommand();
      command.CommandText = sql;
      if (commandTimeout.HasValue)
        command.CommandTimeout = commandTimeout.Value;
      return command;
    }

    /// <summary>
    /// Runs a scalar query on the connection.
    /// </summary>
    protected object GetValue(string sql)
    {
      bool opened = OpenConnection();
      try
      {
        using (DbCommand command = CreateCommand(sql))
          return command.ExecuteScalar();
      }
      finally
      {
        if (opened)
          connection.Close();
      }
    }

    /// <summary>
    /// Runs a query and returns its reader; the reader closes the connection if this call opened it.
    /// </summary>
    protected DbDataReader ExecUserQueries(string sql)
    {
      bool opened = OpenConnection();
      DbCommand command = CreateCommand(sql);
      return command.ExecuteReader(opened ? CommandBehavior.CloseConnection : CommandBehavior.Default);
    }

    /// <summary>
    /// Values of one column of a metadata collection of the connection.
    /// </summary>
    protected List<string> GetStringColumnValues(string collectionName, string columnName)
    {
      List<string> result = new List<string>();
      if (connection == null)
        return result;
      bool opened = OpenConnection();
      try
      {
        DataTable table = connection.GetSchema(collectionName);
        foreach (DataRow row in table.Rows)
          if (!row.IsNull(columnName))
            result.Add(Convert.ToString(row[columnName]).TrimEnd());
      }
      finally
      {
        if (opened)
          connection.Close();
      }
      return result;
    }

    protected DbConnection GetDbConnection()
    {
      return connection;
    }

    protected VersionInfo GetVersionInfo()
    {
      return providerManifest.GetVersionInfo();
    }

    protected ProviderCapabilities GetCapabilities()
    {
      if (capabilities == null)
        capabilities = CreateCommandBuilder();
      return capabilities;
    }

    #endregion
  }

  /// <summary>
  /// The step kinds the database creator asks for by task name.
  /// </summary>
  internal class SchemaTaskProvider
  {
    private readonly DbActionFactory factory;

    public SchemaTaskProvider(DbActionFactory factory)
    {
      this.factory = factory;
    }

    public DbTableNode CreateDeleteTableTask()
    {
      return factory.CreateDomainNode();
    }
  }
}
