/*
 * Defines the mutable expression tree nodes used by the entity translation code. Each node gets an
 * ExpressionKind2 in its constructor and offers three dispatch points: Visit for a void visitor,
 * Accept for a visitor returning a value, and Transform for a rewriter returning a replacement
 * node. Children, owners, types and names all have public setters, so code such as
 * ExpressionNormalizer edits a tree in place rather than rebuilding it. Code that switches on
 * ExpressionKind casts by kind, so a node's kind has to agree with its class.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Every concrete node implements all three dispatch methods; the abstract BinaryExpression3,
  /// TypedExpression and SingleOperandExpression leave Transform to their subclasses.
  /// </summary>
  internal abstract class DbExpression
  {
    private ExpressionKind2 expressionKind;

    public abstract void Visit(ExpressionVisitor2 visitor);

    public abstract TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor);

    public abstract DbExpression Transform(ExpressionRewriter rewriter);

    public DbExpression(ExpressionKind2 kind)
    {
      ExpressionKind = kind;
    }

    public ExpressionKind2 ExpressionKind
    {
      get { return expressionKind; }
      private set { expressionKind = value; }
    }

    /// <summary>
    /// Lets a subclass change its kind after construction, as LogicalExpression does, so a node's
    /// kind is not fixed for its lifetime.
    /// </summary>
    protected void SetExpressionKind(ExpressionKind2 kind)
    {
      ExpressionKind = kind;
    }

    public bool IsKind(ExpressionKind2 kind)
    {
      return ExpressionKind == kind;
    }

    /// <summary>
    /// Returns true on the first match; an empty argument list gives false.
    /// </summary>
    public bool IsAnyKind(params ExpressionKind2[] kinds)
    {
      foreach (ExpressionKind2 kind in kinds)
      {
        if (ExpressionKind == kind)
          return true;
      }

      return false;
    }

    public FunctionParameter2 AsTypeUsage()
    {
      return w.a(this);
    }
  }

  /// <summary>
  /// Kind a7 node holding an owner expression and a list of items; Items() returns the live list,
  /// which AddConstant, MergeGroup and Distribute add to directly.
  /// </summary>
  internal class ExpressionList : DbExpression
  {
    private DbExpression owner;
    private List<DbExpression> items;

    public ExpressionList()
      : this(null, new List<DbExpression>())
    {
    }

    /// <summary>
    /// The list is stored as passed, so the caller and the node share it; a null list is stored too
    /// and Items() then returns null.
    /// </summary>
    public ExpressionList(DbExpression owner, List<DbExpression> items)
      : base(ExpressionKind2.a7)
    {
      this.SetOwner(owner);
      this.SetItems(items);
    }

    public DbExpression Owner()
    {
      return owner;
    }

    public void SetOwner(DbExpression value)
    {
      owner = value;
    }

    public List<DbExpression> Items()
    {
      return items;
    }

    private void SetItems(List<DbExpression> value)
    {
      items = value;
    }

    /// <summary>
    /// Visitor method names do not follow the node class names, so trace each override by the call
    /// it makes.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitFunctionCallExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitDk(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Holds left and right children; Visit and Accept reach the general VisitExpression overloads
  /// unless a subclass overrides them.
  /// </summary>
  internal abstract class BinaryExpression3 : DbExpression
  {
    private DbExpression left;
    private DbExpression right;

    public BinaryExpression3(ExpressionKind2 kind, DbExpression left, DbExpression right)
      : base(kind)
    {
      this.SetLeft(left);
      this.SetRight(right);
    }

    public DbExpression Left()
    {
      return left;
    }

    public void SetLeft(DbExpression value)
    {
      left = value;
    }

    public DbExpression Right()
    {
      return right;
    }

    public void SetRight(DbExpression value)
    {
      right = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitExpression(this);
    }
  }

  /// <summary>
  /// Kind ap. Distribute builds one with both children null and fills them afterwards through
  /// SetLeft and SetRight.
  /// </summary>
  internal class AndExpression : BinaryExpression3
  {
    public AndExpression(DbExpression left, DbExpression right)
      : base(ExpressionKind2.ap, left, right)
    {
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitLikeExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitEq(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Kind comes from the caller; ConvertToAnd sets n and ConvertToOr sets al, and
  /// ExpressionNormalizer folds only kind n as a comparison.
  /// </summary>
  internal class LogicalExpression : BinaryExpression3
  {
    public LogicalExpression(ExpressionKind2 kind, DbExpression left, DbExpression right)
      : base(kind, left, right)
    {
    }

    public void ConvertToAnd()
    {
      this.SetExpressionKind(ExpressionKind2.n);
    }

    public void ConvertToOr()
    {
      this.SetExpressionKind(ExpressionKind2.al);
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitArithmeticExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitCd(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Carries a primitive type kind and a length, exposed through FunctionParameter2 by the explicit
  /// members g and h.
  /// </summary>
  internal abstract class TypedExpression : DbExpression, FunctionParameter2
  {
    /// <summary>
    /// Read by the shorter constructors of PropertyExpression, ConstantExpression and
    /// UnaryExpression when they run; as a static int it is 0 until assigned, and a later change
    /// affects only nodes built afterwards.
    /// </summary>
    internal static int DefaultLength;

    private ObjectNameKind primitiveTypeKind;
    private int length;

    public TypedExpression(ExpressionKind2 kind, ObjectNameKind primitiveTypeKind, int length)
      : base(kind)
    {
      this.SetPrimitiveTypeKind(primitiveTypeKind);
      this.SetLength(length);
    }

    public ObjectNameKind PrimitiveTypeKind()
    {
      return primitiveTypeKind;
    }

    ObjectNameKind FunctionParameter2.g()
    {
      return this.PrimitiveTypeKind();
    }

    public void SetPrimitiveTypeKind(ObjectNameKind value)
    {
      primitiveTypeKind = value;
    }

    public int Length()
    {
      return length;
    }

    int FunctionParameter2.h()
    {
      return this.Length();
    }

    public void SetLength(int value)
    {
      length = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitExpression(this);
    }
  }

  /// <summary>
  /// Kind au: a named property read from Instance, which may be a ParameterReference, another
  /// PropertyExpression or null.
  /// </summary>
  internal class PropertyExpression : TypedExpression
  {
    private DbExpression instance;
    private bool isNullable;
    private string propertyName;

    public PropertyExpression(string propertyName, DbExpression instance)
      : this(propertyName, instance, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
    {
    }

    public PropertyExpression(string propertyName, DbExpression instance, ObjectNameKind primitiveTypeKind)
      : this(propertyName, instance, primitiveTypeKind, TypedExpression.DefaultLength)
    {
    }

    public PropertyExpression(string propertyName, DbExpression instance, ObjectNameKind primitiveTypeKind, int length)
      : base(ExpressionKind2.au, primitiveTypeKind, length)
    {
      PropertyName = propertyName;
      this.Instance = instance;
    }

    public DbExpression Instance
    {
      get { return instance; }
      set { instance = value; }
    }

    /// <summary>
    /// Null input throws ArgumentNullException; the key is the property name and the value the node
    /// itself.
    /// </summary>
    public static KeyValuePair<string, DbExpression> ToKeyValuePair(PropertyExpression value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      return value.AsKeyValuePair();
    }

    public KeyValuePair<string, DbExpression> AsKeyValuePair()
    {
      return new KeyValuePair<string, DbExpression>(PropertyName, this);
    }

    public bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public string PropertyName
    {
      get { return propertyName; }
      set { propertyName = value; }
    }

    /// <summary>
    /// Names only the immediate instance: a ParameterReference's name, a PropertyExpression's
    /// property name, empty for any other kind, null without an instance. Example: for c.Order.Id
    /// the owner of Id is Order.
    /// </summary>
    public string Owner
    {
      get
      {
        if (this.Instance == null)
          return null;

        StringBuilder sb = new StringBuilder(100);
        if (this.Instance.IsKind(ExpressionKind2.a4))
        {
          ParameterReference parameter = (ParameterReference)this.Instance;
          sb.Append(parameter.Name());
        }
        else if (this.Instance.IsKind(ExpressionKind2.au))
        {
          PropertyExpression property = (PropertyExpression)this.Instance;
          sb.Append(property.PropertyName);
        }

        return sb.ToString();
      }
    }

    /// <summary>
    /// Joins owner and property name with a dot, or gives the name alone when there is no instance
    /// or the owner is empty. Example: Id on parameter c gives c.Id.
    /// </summary>
    public string Identity
    {
      get
      {
        if (this.Instance == null)
          return PropertyName;

        StringBuilder sb = new StringBuilder(100);
        string owner = Owner;
        if (!string.IsNullOrEmpty(owner))
        {
          sb.Append(owner);
          sb.Append('.');
        }

        sb.Append(PropertyName);
        return sb.ToString();
      }
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitColumnExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitBv(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Kind f: a literal value with its primitive kind and length.
  /// </summary>
  internal class ConstantExpression : TypedExpression
  {
    private object value;

    public ConstantExpression(object value)
      : this(value, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
    {
    }

    public ConstantExpression(object value, ObjectNameKind primitiveTypeKind)
      : this(value, primitiveTypeKind, TypedExpression.DefaultLength)
    {
    }

    public ConstantExpression(object value, ObjectNameKind primitiveTypeKind, int length)
      : base(ExpressionKind2.f, primitiveTypeKind, length)
    {
      this.Value = value;
    }

    public static ConstantExpression Create(object value, ObjectNameKind primitiveTypeKind, int length, Type type)
    {
      return new ConstantExpression(value, primitiveTypeKind, length);
    }

    public object Value
    {
      get { return this.value; }
      set { this.value = value; }
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitConstantExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitConstant(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Kind e: wraps one operand and keeps a separate negated flag; ExpressionNormalizer reads only
  /// its operand, and only when that is a constant.
  /// </summary>
  internal class UnaryExpression : TypedExpression
  {
    private DbExpression operand;
    private bool isNegated;

    public UnaryExpression(DbExpression operand)
      : this(operand, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
    {
    }

    public UnaryExpression(DbExpression operand, ObjectNameKind primitiveTypeKind)
      : this(operand, primitiveTypeKind, TypedExpression.DefaultLength)
    {
    }

    public UnaryExpression(DbExpression operand, ObjectNameKind primitiveTypeKind, int length)
      : base(ExpressionKind2.e, primitiveTypeKind, length)
    {
      this.SetOperand(operand);
    }

    public DbExpression Operand()
    {
      return operand;
    }

    public void SetOperand(DbExpression value)
    {
      operand = value;
    }

    internal bool IsNegated()
    {
      return isNegated;
    }

    internal void SetNegated(bool value)
    {
      isNegated = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitNegateExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitO(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Kind a4: a named reference that IsSameProperty and PropertyExpression.Owner compare and print
  /// by name.
  /// </summary>
  internal class ParameterReference : DbExpression
  {
    private string name;

    public ParameterReference(string name)
      : base(ExpressionKind2.a4)
    {
      this.SetName(name);
    }

    public string Name()
    {
      return name;
    }

    public void SetName(string value)
    {
      name = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitVariableReference(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitDh(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }

  /// <summary>
  /// Abstract node with one operand, which Distribute swaps for the AndExpression chain it builds.
  /// </summary>
  internal abstract class SingleOperandExpression : DbExpression
  {
    private DbExpression operand;

    public SingleOperandExpression(ExpressionKind2 kind, DbExpression operand)
      : base(kind)
    {
      this.SetOperand(operand);
    }

    public DbExpression Operand()
    {
      return operand;
    }

    public void SetOperand(DbExpression value)
    {
      operand = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitExpression(this);
    }
  }

  /// <summary>
  /// Kind p: an ExpressionBinding scope plus a body, which Distribute can replace.
  /// </summary>
  internal class ScopedExpression : DbExpression
  {
    private ExpressionBinding scope;
    private DbExpression body;

    public ScopedExpression(ExpressionBinding scope, DbExpression body)
      : base(ExpressionKind2.p)
    {
      this.SetScope(scope);
      this.SetBody(body);
    }

    public ExpressionBinding Scope()
    {
      return scope;
    }

    public void SetScope(ExpressionBinding value)
    {
      scope = value;
    }

    public DbExpression Body()
    {
      return body;
    }

    public void SetBody(DbExpression value)
    {
      body = value;
    }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitJoinExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitEa(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.a(this);
    }
  }
}
