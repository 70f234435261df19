/*
 * CodeDom serializers of the data components. ReferenceSerializer lets the framework's component
 * serializer write and read the code and gives derived serializers hooks before and after each
 * pass. Its property serializers (ChildSerializer, ParentSerializer) follow the reference
 * properties: a reference to a component that is not in the designer when the code is read back is
 * remembered as a Link in ComponentReferences, and set when that component appears.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Devart.Common.Design
{
  public abstract class CRCodeDomSerializer : CodeDomSerializer
  {
    /// <summary>
    /// The expression that names the component in the statements: the target of the first
    /// property assignment, or this.&lt;site name&gt;.
    /// </summary>
    public static CodeExpression GetComponentVariable(CodeStatementCollection statements, object value)
    {
      foreach (CodeStatement statement in statements) {
        CodeAssignStatement assign = statement as CodeAssignStatement;
        if (assign == null)
          continue;
        CodePropertyReferenceExpression property = assign.Left as CodePropertyReferenceExpression;
        if (property != null)
          return property.TargetObject;
        if (assign.Left is CodeFieldReferenceExpression)
          return assign.Left;
      }
      IComponent component = value as IComponent;
      string name = component != null && component.Site != null ? component.Site.Name : "component";
      return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), name);
    }

    /// <summary>
    /// The framework's serializer for components, which the data serializers build on.
    /// </summary>
    protected static CodeDomSerializer GetComponentSerializer(IDesignerSerializationManager manager)
    {
      return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
    }
  }

  public abstract class ReferenceSerializer : CRCodeDomSerializer
  {
    /// <summary>
    /// The serializer that is reading code back, so designers can tell property changes made by
    /// deserialization from the user's.
    /// </summary>
    [ThreadStatic]
    public static ReferenceSerializer ActiveSerializer;

    protected ArrayList serializers = new ArrayList();
    protected IDesignerSerializationManager serializationManager;

    protected ReferenceSerializer()
    {
      Initialize();
    }

    protected abstract Type GetSerializedType();

    protected virtual void Initialize()
    {
    }

    public override object Serialize(IDesignerSerializationManager manager, object value)
    {
      serializationManager = manager;
      // A parameter without a value holds DBNull, which has no creation expression of its own.
      if (GetExpression(manager, DBNull.Value) == null)
        SetExpression(manager, DBNull.Value, new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
      object code = GetComponentSerializer(manager).Serialize(manager, value);
      CodeStatementCollection statements = code as CodeStatementCollection;
      if (statements != null)
        BeforeSerialize(manager, value, statements);
      return code;
    }

    /// <summary>
    /// Runs over the statements the component serializer wrote; the property serializers see
    /// them first.
    /// </summary>
    protected virtual void BeforeSerialize(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
    {
      foreach (PropertySerializer serializer in serializers)
        serializer.Serialize(manager, value, statements);
    }

    public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
    {
      serializationManager = manager;
      ReferenceSerializer previous = ActiveSerializer;
      ActiveSerializer = this;
      try {
        CodeStatementCollection statements = codeObject as CodeStatementCollection;
        if (statements != null)
          BeforeDeserialize(ref statements);
        object result = GetComponentSerializer(manager).Deserialize(manager, statements ?? codeObject);
        AfterDeserialize(ref result, statements);
        return result;
      }
      finally {
        ActiveSerializer = previous;
      }
    }

    public virtual void BeforeDeserialize(ref CodeStatementCollection statements)
    {
      foreach (PropertySerializer serializer in serializers)
        serializer.BeforeDeserialize(serializationManager, statements);
    }

    public virtual void AfterDeserialize(ref object resObject, CodeStatementCollection statements)
    {
      foreach (PropertySerializer serializer in serializers)
        serializer.AfterDeserialize(serializationManager, resObject);
    }
  }

  /// <summary>
  /// Follows one reference property of the serialized component.
  /// </summary>
  public abstract class PropertySerializer
  {
    protected readonly PropertyInfo property;
    private string missingName;

    protected PropertySerializer(PropertyInfo property)
    {
      this.property = property;
    }

    public PropertyInfo Property
    {
      get { return property; }
    }

    public virtual void Serialize(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
    {
    }

    /// <summary>
    /// Takes out an assignment of the property whose value names a component the manager does
    /// not know, and remembers the name.
    /// </summary>
    public virtual void BeforeDeserialize(IDesignerSerializationManager manager, CodeStatementCollection statements)
    {
      missingName = null;
      if (property == null || manager == null)
        return;
      for (int i = statements.Count - 1; i >= 0; i--) {
        CodeAssignStatement assign = statements[i] as CodeAssignStatement;
        CodePropertyReferenceExpression left = assign == null ? null : assign.Left as CodePropertyReferenceExpression;
        if (left == null || left.PropertyName != property.Name)
          continue;
        string name = GetReferencedName(assign.Right);
        if (name != null && manager.GetInstance(name) == null) {
          missingName = name;
          statements.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// Records the reference that could not be set, so the component is linked when it appears.
    /// </summary>
    public virtual void AfterDeserialize(IDesignerSerializationManager manager, object value)
    {
      if (missingName != null && value != null)
        ComponentReferences.SingletonInstance.AddLink(missingName, value, property);
      missingName = null;
    }

    private static string GetReferencedName(CodeExpression expression)
    {
      CodeFieldReferenceExpression field = expression as CodeFieldReferenceExpression;
      if (field != null && field.TargetObject is CodeThisReferenceExpression)
        return field.FieldName;
      CodeVariableReferenceExpression variable = expression as CodeVariableReferenceExpression;
      return variable != null ? variable.VariableName : null;
    }
  }

  /// <summary>
  /// A property whose value belongs to the serialized component (its commands, its connection).
  /// </summary>
  public class ChildSerializer : PropertySerializer
  {
    public ChildSerializer(PropertyInfo property)
      : base(property)
    {
    }
  }

  /// <summary>
  /// A property whose value owns the serialized component (the DataSet of a table).
  /// </summary>
  public class ParentSerializer : PropertySerializer
  {
    public ParentSerializer(PropertyInfo property)
      : base(property)
    {
    }
  }

  public abstract class DbConnectionSerializer : ReferenceSerializer
  {
  }

  public abstract class DbDataAdapterSerializer : ReferenceSerializer
  {
    protected override void Initialize()
    {
      Type type = GetSerializedType();
      foreach (string name in new string[] { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" }) {
        PropertyInfo prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) ?? type.GetProperty(name);
        if (prop != null)
          serializers.Add(new ChildSerializer(prop));
      }
    }
  }
}
