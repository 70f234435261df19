/*
 * Supplies schema node objects through one overridable method per node type, so provider code asks
 * the factory instead of calling each node's static Create. The class is abstract with a protected
 * constructor, so an instance only exists through a provider subclass. That subclass may override
 * any method to hand out a different node, and any method it leaves alone falls back to the shared
 * node types. The returned type, not the method name, decides what is built: CreateViewNode, for
 * example, returns a CommentNode.
 */
namespace Devart.Common.Entity
{
  internal abstract class DbActionFactory
  {
    /// <summary>
    /// Message passed to [Obsolete] on each node's static Create in SchemaNodes.cs, so code that
    /// calls Create directly is flagged with this advice. The factory methods below make those
    /// calls themselves.
    /// </summary>
    internal const string CtorWarning = 
      "Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";

    protected DbActionFactory()
    {
    }

    /// <summary>
    /// ConnectionNode.Create returns a new instance on every call, as do the other Create methods
    /// in SchemaNodes.cs, so nothing is cached or shared between callers here.
    /// </summary>
    public virtual ConnectionNode CreateConnectionNode()
    {
      return ConnectionNode.Create();
    }

    public virtual ProcedureNode CreateProcedureNode()
    {
      return ProcedureNode.Create();
    }

    public virtual TriggerNode CreateTriggerNode()
    {
      return TriggerNode.Create();
    }

    public virtual CommentNode CreateViewNode()
    {
      return CommentNode.Create();
    }

    public virtual TableNode CreateTableNode()
    {
      return TableNode.Create();
    }

    public virtual DbTableNode CreateDomainNode()
    {
      return DbTableNode.Create();
    }

    public virtual SequenceNode CreateSequenceNode()
    {
      return SequenceNode.Create();
    }

    public virtual StoredCodeNode CreateStoredCodeNode()
    {
      return StoredCodeNode.Create();
    }

    public virtual IndexNode CreateIndexNode()
    {
      return IndexNode.Create();
    }

    public virtual DbViewNode CreateAssemblyNode()
    {
      return DbViewNode.Create();
    }

    public virtual ForeignKeyNode CreateForeignKeyNode()
    {
      return ForeignKeyNode.Create();
    }

    public virtual DbProcedureNode CreateCheckConstraintNode()
    {
      return DbProcedureNode.Create();
    }

    public virtual UniqueKeyNode CreateUniqueKeyNode()
    {
      return UniqueKeyNode.Create();
    }

    public virtual DbFunctionNode CreateColumnDefinitionNode()
    {
      return DbFunctionNode.Create();
    }

    public virtual ExtendedPropertyNode CreateExtendedPropertyNode()
    {
      return ExtendedPropertyNode.Create();
    }

    public virtual DbColumnNode CreateTypeNode()
    {
      return DbColumnNode.Create();
    }

    public virtual SynonymNode CreateSynonymNode()
    {
      return SynonymNode.Create();
    }

    public virtual PrimaryKeyNode CreatePrimaryKeyNode()
    {
      return PrimaryKeyNode.Create();
    }

    public virtual CheckNode CreateCheckNode()
    {
      return CheckNode.Create();
    }

    public virtual DefaultNode CreateDefaultNode()
    {
      return DefaultNode.Create();
    }

    public virtual NullableNode CreateNullableNode()
    {
      return NullableNode.Create();
    }

    public virtual ColumnNode CreateColumnNode()
    {
      return ColumnNode.Create();
    }

    public virtual RoleNode CreateRoleNode()
    {
      return RoleNode.Create();
    }

    public virtual DbParameterNode CreateParameterNode()
    {
      return new DbParameterNode();
    }

    /// <summary>
    /// SchemaNameNode has a public constructor and no static Create, so it is built with new.
    /// Overriding this method is the way to substitute another schema-name node.
    /// </summary>
    public virtual SchemaNameNode CreateSchemaNameNode()
    {
      return new SchemaNameNode();
    }

    public virtual DbArrayNode CreateGrantNode()
    {
      return DbArrayNode.Create();
    }

    public virtual DbCompositeArrayNode CreateViewDefinitionNode()
    {
      return DbCompositeArrayNode.Create();
    }

    public virtual DbLookupArrayNode CreateFunctionNode()
    {
      return DbLookupArrayNode.Create();
    }
  }
}
