/*
 * Creates every entity action object through virtual methods, each defaulting to the matching
 * class's static Create or, for two classes, a public constructor. Subclasses can override any
 * method to return a different instance, and the protected constructor limits construction to
 * derived classes.
 */
namespace Devart.Common.Entity
{
  internal abstract class DbActionFactory
  {
    /// <summary>
    /// Message shared by the Obsolete attributes on each action's static Create, so direct use of
    /// those methods is flagged and points callers to this factory.
    /// </summary>
    internal const string ConstructorWarning = "Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";

    protected DbActionFactory() { }

    /// <summary>
    /// Each method returns a new instance on every call; nothing is cached or shared between calls.
    /// </summary>
    public virtual SchemaFunction CreateSchemaFunction() => SchemaFunction.Create();

    public virtual SchemaView CreateSchemaView() => SchemaView.Create();

    /// <summary>
    /// The return type, not the method name, decides which action class is produced:
    /// CreateProcedureDefinition yields a NullAction.
    /// </summary>
    public virtual NullAction CreateProcedureDefinition() => NullAction.Create();

    public virtual NamedAction CreateTypeDefinition() => NamedAction.Create();

    public virtual TableDefinition CreateTableDefinition() => TableDefinition.Create();

    public virtual LabeledAction CreateRoutineDefinition() => LabeledAction.Create();

    public virtual ResetAction CreateViewColumnList() => ResetAction.Create();

    public virtual TitledAction CreateParameterList() => TitledAction.Create();

    public virtual IndexDefinition CreateIndexDefinition() => IndexDefinition.Create();

    public virtual AliasedAction CreateDefaultValue() => AliasedAction.Create();

    public virtual ForeignKeyDefinition CreateForeignKeyDefinition() => ForeignKeyDefinition.Create();

    public virtual ListedAction CreateUniqueConstraint() => ListedAction.Create();

    public virtual ColumnDefinition CreateColumnDefinition() => ColumnDefinition.Create();

    public virtual FlaggedListAction CreateCheckConstraint() => FlaggedListAction.Create();

    public virtual DescribedAction CreateTriggerDefinition() => DescribedAction.Create();

    public virtual ToggleAction CreateSequenceDefinition() => ToggleAction.Create();

    public virtual ClearAction CreateDomainDefinition() => ClearAction.Create();

    public virtual FunctionParameter CreateFunctionParameter() => FunctionParameter.Create();

    public virtual StoredProcedureResult CreateStoredProcedureResult() => StoredProcedureResult.Create();

    public virtual Collation CreateCollation() => Collation.Create();

    public virtual ConditionalAction CreateFileReference() => ConditionalAction.Create();

    public virtual ViewDefinition CreateViewDefinition() => ViewDefinition.Create();

    public virtual CommitAction CreateCast() => CommitAction.Create();

    /// <summary>
    /// ParameterInfo and SynonymInfo have public constructors and no static Create, so these two
    /// are built with new.
    /// </summary>
    public virtual ParameterInfo CreateParameterInfo() => new ParameterInfo();

    public virtual SynonymInfo CreateSynonymInfo() => new SynonymInfo();

    public virtual SequenceInfo CreateSequenceInfo() => SequenceInfo.Create();

    public virtual SchemaRestrictions CreateSchemaRestrictions() => SchemaRestrictions.Create();

    public virtual DataTypeInfo CreateDataTypeInfo() => DataTypeInfo.Create();
  }
}
