/*
 * Models a table column as a property expression whose instance is the owning TableDefinition, and
 * adds primary-key, identity, computed and default-value settings that callers set after
 * construction. To visitors it looks like any other property expression, since both Accept
 * overloads dispatch to the property-expression handlers.
 */
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents table column member of <see cref="TableDefinition"/>.
	/// </summary>
  internal class ColumnDefinition : PropertyExpression
  {
    private bool isPrimaryKeyField;
    private bool isIdentityField;
    private bool isComputedField;
    private string defaultValueField;

    public ColumnDefinition(string name, TableDefinition table) : base(name, table)
    {
    }

    #region Properties

    public bool IsPrimaryKey
    {
      get { return isPrimaryKeyField; }
      set { isPrimaryKeyField = value; }
    }

    public bool IsIdentity
    {
      get { return isIdentityField; }
      set { isIdentityField = value; }
    }

    public bool IsComputed
    {
      get { return isComputedField; }
      set { isComputedField = value; }
    }

    public string DefaultValue
    {
      get { return defaultValueField; }
      set { defaultValueField = value; }
    }

    /// <summary>
    /// A column counts as an expression when either flag is set. For example, IsIdentity false and
    /// IsComputed true gives true, and only both false gives false.
    /// </summary>
    public bool IsExpression
    {
      get { return IsIdentity || IsComputed; }
    }

    /// <summary>
    /// Hides the base Instance so callers get the owning table without casting; the cast rests on
    /// the constructor passing a TableDefinition as the instance.
    /// </summary>
    public new TableDefinition Instance
    {
      get { return (TableDefinition)base.Instance; }
    }

    #endregion

    public override void Accept(ExpressionVisitor visitor)
    {
      visitor.VisitPropertyExpression(this);
    }

    public override R Accept<R>(IResultVisitor<R> visitor)
    {
      // The cast picks the PropertyExpression overload of Visit, so result visitors need no
      // overload specific to columns.
      return visitor.Visit((PropertyExpression)this);
    }

  }
	
}
