/*
 * Defines the concrete schema nodes that a visitor walks, one class per SchemaObjectKind value
 * passed to its base constructor. Apart from SchemaNameNode, each class hides its constructor and
 * exposes a static Create marked obsolete with DbActionFactory.CtorWarning, so instances are
 * expected to come from DbActionFactory. Every Accept passes this to visitor.Visit, and because
 * the argument's compile-time type is the concrete class, the matching Visit overload runs for
 * each node. Payload properties are plain get/set wrappers over a field with no validation, so
 * they read null, or false for IsNullable, until a caller assigns them.
 */
using System;

namespace Devart.Common.Entity
{
  internal class ConnectionNode : ServerNode
  {
    /// <summary>
    /// Protected, so outside code cannot call it, but a provider can still derive its own
    /// connection node and reach this base setup.
    /// </summary>
    protected ConnectionNode()
      : base(SchemaObjectKind.Connection)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static ConnectionNode Create()
    {
      return new ConnectionNode();
    }

    /// <summary>
    /// This override passes this with static type ConnectionNode, so the visitor's ConnectionNode
    /// overload runs. A class derived from ConnectionNode that does not override Accept is visited
    /// through the same overload.
    /// </summary>
    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class ProcedureNode : ServerNode
  {
    /// <summary>
    /// Holds the procedure's definition as a StoreColumn. It stays null until set, and nothing in
    /// this class reads it apart from the property.
    /// </summary>
    private StoreColumn definition;

    protected ProcedureNode()
      : base(SchemaObjectKind.Procedure)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static ProcedureNode Create()
    {
      return new ProcedureNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }

    public StoreColumn Definition
    {
      get { return definition; }
      set { definition = value; }
    }
  }

  internal class TriggerNode : TriggerNodeBase
  {
    protected TriggerNode()
      : base(SchemaObjectKind.Trigger)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static TriggerNode Create()
    {
      return new TriggerNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Carries free text in Comment. DbActionFactory.CreateViewNode hands out this class, so a view
  /// request produces a node of kind Comment.
  /// </summary>
  internal class CommentNode : ObjectNode
  {
    private string comment;

    protected CommentNode()
      : base(SchemaObjectKind.Comment)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static CommentNode Create()
    {
      return new CommentNode();
    }

    public string Comment
    {
      get { return comment; }
      set { comment = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Table step whose Table collection the caller assigns after creation; Create leaves it null.
  /// </summary>
  internal class TableNode : SchemaStep
  {
    private ObjectCollection table;

    protected TableNode()
      : base(SchemaObjectKind.Table)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static TableNode Create()
    {
      return new TableNode();
    }

    public ObjectCollection Table
    {
      get { return table; }
      set { table = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class SequenceNode : ObjectNode
  {
    protected SequenceNode()
      : base(SchemaObjectKind.Sequence)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static SequenceNode Create()
    {
      return new SequenceNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Code holds the stored source text exactly as assigned, with no trimming and no length check
  /// against ProviderCapabilities.
  /// </summary>
  internal class StoredCodeNode : ObjectNode
  {
    private string code;

    protected StoredCodeNode()
      : base(SchemaObjectKind.StoredCode)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static StoredCodeNode Create()
    {
      return new StoredCodeNode();
    }

    public string Code
    {
      get { return code; }
      set { code = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Index step whose IndexInfo is typed PrimaryKeyDefinition. The property accepts any value,
  /// including null.
  /// </summary>
  internal class IndexNode : SchemaStep
  {
    private PrimaryKeyDefinition indexInfo;

    protected IndexNode()
      : base(SchemaObjectKind.Index)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static IndexNode Create()
    {
      return new IndexNode();
    }

    public PrimaryKeyDefinition IndexInfo
    {
      get { return indexInfo; }
      set { indexInfo = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ForeignKey is typed TableSpec and, like the other payloads here, is unset after Create.
  /// </summary>
  internal class ForeignKeyNode : SchemaStep
  {
    private TableSpec foreignKey;

    protected ForeignKeyNode()
      : base(SchemaObjectKind.ForeignKey)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static ForeignKeyNode Create()
    {
      return new ForeignKeyNode();
    }

    public TableSpec ForeignKey
    {
      get { return foreignKey; }
      set { foreignKey = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class UniqueKeyNode : SchemaStep
  {
    private ValueHolderBase keyInfo;

    protected UniqueKeyNode()
      : base(SchemaObjectKind.UniqueKey)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static UniqueKeyNode Create()
    {
      return new UniqueKeyNode();
    }

    public ValueHolderBase KeyInfo
    {
      get { return keyInfo; }
      set { keyInfo = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// PropertyValue is kept as a string exactly as assigned.
  /// </summary>
  internal class ExtendedPropertyNode : ObjectNode
  {
    private string propertyValue;

    protected ExtendedPropertyNode()
      : base(SchemaObjectKind.ExtendedProperty)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static ExtendedPropertyNode Create()
    {
      return new ExtendedPropertyNode();
    }

    public string PropertyValue
    {
      get { return propertyValue; }
      set { propertyValue = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class SynonymNode : NamedObjectNode
  {
    protected SynonymNode()
      : base(SchemaObjectKind.Synonym)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static SynonymNode Create()
    {
      return new SynonymNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// PrimaryKeyNode, CheckNode and DefaultNode add no state of their own. They differ only in the
  /// SchemaObjectKind they report and in which Visit overload their Accept selects.
  /// </summary>
  internal class PrimaryKeyNode : ConstraintNode
  {
    protected PrimaryKeyNode()
      : base(SchemaObjectKind.PrimaryKey)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static PrimaryKeyNode Create()
    {
      return new PrimaryKeyNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class CheckNode : ConstraintNode
  {
    protected CheckNode()
      : base(SchemaObjectKind.Check)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static CheckNode Create()
    {
      return new CheckNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class DefaultNode : ConstraintNode
  {
    protected DefaultNode()
      : base(SchemaObjectKind.Default)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static DefaultNode Create()
    {
      return new DefaultNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// IsNullable reads false until a caller sets it to true.
  /// </summary>
  internal class NullableNode : NamedObjectNode
  {
    private bool isNullable;

    protected NullableNode()
      : base(SchemaObjectKind.Nullable)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static NullableNode Create()
    {
      return new NullableNode();
    }

    public bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ColumnInfo is typed ConstraintDefinition and starts null.
  /// </summary>
  internal class ColumnNode : SchemaStep
  {
    private ConstraintDefinition columnInfo;

    protected ColumnNode()
      : base(SchemaObjectKind.Column)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static ColumnNode Create()
    {
      return new ColumnNode();
    }

    public ConstraintDefinition ColumnInfo
    {
      get { return columnInfo; }
      set { columnInfo = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class RoleNode : NamedObjectNode
  {
    protected RoleNode()
      : base(SchemaObjectKind.Role)
    {
    }

    [Obsolete(DbActionFactory.CtorWarning)]
    public static RoleNode Create()
    {
      return new RoleNode();
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Unlike the other nodes here, this class is sealed and has a public constructor with no Create.
  /// DbActionFactory.CreateSchemaNameNode therefore uses new, and other code may construct it
  /// directly without an obsolete warning.
  /// </summary>
  internal sealed class SchemaNameNode : SchemaStep
  {
    private string schemaName;

    public SchemaNameNode()
      : base(SchemaObjectKind.SchemaName)
    {
    }

    public string SchemaName
    {
      get { return schemaName; }
      set { schemaName = value; }
    }

    public override void Accept(ISqlVisitor visitor)
    {
      visitor.Visit(this);
    }
  }
}
