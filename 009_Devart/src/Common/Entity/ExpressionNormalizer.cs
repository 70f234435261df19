/*
 * Folds binary AndExpression trees whose leaves compare one property with constants into a single
 * InExpressionGroup, and can later split oversized expression lists into AndExpression chains.
 * TryAppendTerm resets its per-call state, walks the tree through IsMergeable, ProcessPair and
 * ProcessTerm, and records the resulting group in PendingGroups, which lives across calls. Every
 * constant in a group must share one primitive kind (currentKind) and the group one owning
 * property. Subclasses tune MaxTermsPerGroup, the item cap, and ShouldDistribute, which gates both
 * AddPending and Distribute; in this class neither is active.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class ExpressionNormalizer
  {
    private ObjectNameKind currentKind;
    private InExpressionGroup currentGroup;
    private List<InExpressionGroup> pendingGroups;
    /// <summary>
    /// Created on the first AddPending call, so it stays null while ShouldDistribute is false,
    /// which Distribute checks.
    /// </summary>
    private List<KeyValuePair<DbExpression, ExpressionList>> pendingLists;

    public ExpressionNormalizer()
    {
      this.PendingGroups = new List<InExpressionGroup>();
    }

    /// <summary>
    /// Returns true only if the whole tree folds into one group; the Contains check keeps an
    /// adopted group that is already pending from being listed twice.
    /// </summary>
    public bool TryAppendTerm(AndExpression expression)
    {
      this.Reset();
      bool result = this.IsMergeable(expression);
      if (result && !this.PendingGroups.Contains(this.CurrentGroup))
        this.PendingGroups.Add(this.CurrentGroup);

      return result;
    }

    /// <summary>
    /// Records nothing unless ShouldDistribute is true; parent must be a SingleOperandExpression,
    /// ScopedExpression or BinaryExpression3, or Distribute throws for it once the list is over the
    /// cap.
    /// </summary>
    public void AddPending(DbExpression parent, ExpressionList list)
    {
      if (this.ShouldDistribute)
      {
        if (this.PendingLists == null)
          this.PendingLists = new List<KeyValuePair<DbExpression, ExpressionList>>();

        this.PendingLists.Add(new KeyValuePair<DbExpression, ExpressionList>(parent, list));
      }
    }

    private void Reset()
    {
      this.CurrentGroup = null;
      currentKind = ObjectNameKind.Unspecified;
    }

    private bool IsMergeable(AndExpression expression)
    {
      return expression.Left().IsAnyKind(ExpressionKind2.ap, ExpressionKind2.n, ExpressionKind2.a7) &&
        expression.Right().IsAnyKind(ExpressionKind2.ap, ExpressionKind2.n, ExpressionKind2.a7) &&
        this.ProcessPair(expression.Left(), expression.Right());
    }

    /// <summary>
    /// A list on the second side is processed first so its group becomes CurrentGroup by reference.
    /// Example: for x = 1 AND (x IN 2, 3) the group holding 2 and 3 is adopted and 1 is appended to
    /// it; in the other order a new group takes 1 and then absorbs 2 and 3 through MergeGroup.
    /// </summary>
    private bool ProcessPair(DbExpression first, DbExpression second)
    {
      if (!second.IsKind(ExpressionKind2.a7) || first.IsKind(ExpressionKind2.a7))
      {
        if (!this.ProcessTerm(first))
          return false;

        return this.ProcessTerm(second);
      }

      if (!this.ProcessTerm(second))
        return false;

      return this.ProcessTerm(first);
    }

    /// <summary>
    /// AndExpressions recurse, properties fix or match the owner, constants and UnaryExpressions
    /// around a constant are added, and lists are merged; a list that is not an InExpressionGroup
    /// yields false.
    /// </summary>
    private bool ProcessTerm(DbExpression expression)
    {
      ExpressionKind2 kind = expression.ExpressionKind;
      switch (kind)
      {
        case ExpressionKind2.ap:
          return this.IsMergeable(expression as AndExpression);
        case ExpressionKind2.n:
          return this.ProcessComparison(expression as LogicalExpression);
        case ExpressionKind2.au:
          return this.ProcessProperty(expression as PropertyExpression);
        case ExpressionKind2.f:
          return this.ProcessConstant(expression as ConstantExpression);
        case ExpressionKind2.e:
          return this.ProcessNegation(expression as UnaryExpression);
        case ExpressionKind2.a7:
          InExpressionGroup group = expression as InExpressionGroup;
          return group != null && this.MergeGroup(group);
        default:
          throw ErrorFactory.CreateUnexpectedKindError(expression.ExpressionKind);
      }
    }

    private bool ProcessComparison(LogicalExpression expression)
    {
      return (expression.Left().IsKind(ExpressionKind2.au) && expression.Right().IsAnyKind(ExpressionKind2.f, ExpressionKind2.e) ||
        expression.Left().IsAnyKind(ExpressionKind2.f, ExpressionKind2.e) && expression.Right().IsKind(ExpressionKind2.au)) &&
        this.ProcessPair(expression.Left(), expression.Right());
    }

    /// <summary>
    /// The first property becomes the group's owner; any later one must pass IsSameProperty, so x =
    /// 1 AND y = 2 is refused.
    /// </summary>
    private bool ProcessProperty(PropertyExpression property)
    {
      if (this.CurrentGroup == null)
        this.CurrentGroup = new InExpressionGroup();

      if (this.CurrentGroup.Owner() == null)
      {
        this.CurrentGroup.SetOperand(property);
        return true;
      }

      return this.IsSameProperty(this.CurrentGroup.Owner(), property);
    }

    /// <summary>
    /// Only the wrapped constant reaches the group, not the UnaryExpression itself; any other
    /// operand returns false.
    /// </summary>
    private bool ProcessNegation(UnaryExpression negation)
    {
      if (negation.Operand().IsKind(ExpressionKind2.f))
      {
        ConstantExpression constant = (ConstantExpression)negation.Operand();
        return this.ProcessConstant(constant);
      }

      return false;
    }

    /// <summary>
    /// Constants of kind b or of the kinds cast from 16 and 17 are refused; all others go to
    /// AddConstant.
    /// </summary>
    private bool ProcessConstant(ConstantExpression constant)
    {
      ObjectNameKind kind = constant.PrimitiveTypeKind();
      if (kind == ObjectNameKind.b || kind == (ObjectNameKind)16 || kind == (ObjectNameKind)17)
        return false;

      return this.AddConstant(constant);
    }

    private bool AddConstant(ConstantExpression constant)
    {
      if (currentKind == ObjectNameKind.Unspecified)
        currentKind = constant.PrimitiveTypeKind();
      else if (currentKind != constant.PrimitiveTypeKind())
        return false;

      if (this.CurrentGroup == null)
        this.CurrentGroup = new InExpressionGroup();

      // A cap of zero or less means no limit; otherwise the constant is refused once the group reaches
      // the cap.
      if (this.MaxTermsPerGroup <= 0 || this.CurrentGroup.Items().Count < this.MaxTermsPerGroup)
      {
        this.CurrentGroup.Items().Add(constant);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Example with a cap of 5: a current group of 3 items absorbs a group of 2 (total 5, not over
    /// the cap) but refuses a group of 3 (total 6).
    /// </summary>
    private bool MergeGroup(InExpressionGroup group)
    {
      if (group.Items().Count == 0)
        throw new InvalidOperationException("Unexpected empty InExpression.");

      // A group already at or over the cap is refused even when nothing is current, so a full
      // group is never adopted.
      if (this.MaxTermsPerGroup > 0 && group.Items().Count >= this.MaxTermsPerGroup)
        return false;

      if (this.CurrentGroup == null)
      {
        // Adopts the group object itself, so later constants in this call are added to that same
        // instance, which may already sit in PendingGroups.
        this.CurrentGroup = group;
        currentKind = group.PrimitiveTypeKind();
        return true;
      }

      if (!this.IsSameProperty(this.CurrentGroup.Owner(), group.Owner()))
        return false;

      if (currentKind != group.PrimitiveTypeKind())
        return false;

      if (this.MaxTermsPerGroup > 0 && this.CurrentGroup.Items().Count + group.Items().Count > this.MaxTermsPerGroup)
        return false;

      this.CurrentGroup.Items().AddRange(group.Items());
      this.PendingGroups.Remove(group);
      return true;
    }

    /// <summary>
    /// Needs equal property names and instances that are both ParameterReferences with equal names
    /// or both PropertyExpressions with equal property names; only one level of the instance chain
    /// is compared and two null instances give false. Example: c.Id matches c.Id but not d.Id.
    /// </summary>
    private bool IsSameProperty(PropertyExpression left, PropertyExpression right)
    {
      if (right == null)
        return false;

      if (left.PropertyName != right.PropertyName)
        return false;

      ParameterReference leftParameter = left.Instance as ParameterReference;
      ParameterReference rightParameter = right.Instance as ParameterReference;
      if (leftParameter != null && rightParameter != null)
        return leftParameter.Name() == rightParameter.Name();

      PropertyExpression leftProperty = left.Instance as PropertyExpression;
      PropertyExpression rightProperty = right.Instance as PropertyExpression;
      return leftProperty != null && rightProperty != null && leftProperty.PropertyName == rightProperty.PropertyName;
    }

    /// <summary>
    /// Splits each recorded list longer than the cap into chunks of at most MaxTermsPerGroup items,
    /// joins them in a left-deep AndExpression chain and puts the chain where the list was in its
    /// parent.
    /// </summary>
    public void Distribute()
    {
      if (!this.ShouldDistribute || this.PendingLists == null)
        return;

      foreach (KeyValuePair<DbExpression, ExpressionList> pair in this.PendingLists)
      {
        DbExpression parent = pair.Key;
        ExpressionList list = pair.Value;
        if (this.MaxTermsPerGroup <= 0 || list.Items().Count <= this.MaxTermsPerGroup)
          continue;

        // itemCount is one more than the items in current. Trace with a cap of 2 and items a to e:
        // [a,b] fills Left, [c,d] fills Right, and [e] wraps them as And(And([a,b],[c,d]),[e]).
        int groupCount = 1;
        int itemCount = 1;
        ExpressionList current = null;
        AndExpression combined = new AndExpression(null, null);

        foreach (DbExpression item in list.Items())
        {
          if (itemCount <= this.MaxTermsPerGroup)
          {
            if (current == null)
            {
              current = new ExpressionList();
              current.SetOwner(list.Owner());
            }

            current.Items().Add(item);
            itemCount++;
          }
          else
          {
            if (groupCount == 1)
              combined.SetLeft(current);
            else if (groupCount == 2)
              combined.SetRight(current);
            else
              combined = new AndExpression(combined, current);

            groupCount++;
            current = new ExpressionList();
            current.SetOwner(list.Owner());
            current.Items().Add(item);
            itemCount = 2;
          }
        }

        // The list exceeds the cap, so there are at least two chunks: Left is set by now and the
        // last chunk either fills Right or wraps the chain.
        if (current != null)
        {
          if (groupCount == 2)
            combined.SetRight(current);
          else
            combined = new AndExpression(combined, current);
        }

        // Replaces the list by parent type: its operand, its body, or the binary side holding this
        // exact list object.
        SingleOperandExpression single = parent as SingleOperandExpression;
        if (single != null)
        {
          single.SetOperand(combined);
          continue;
        }

        ScopedExpression scoped = parent as ScopedExpression;
        if (scoped != null)
        {
          scoped.SetBody(combined);
          continue;
        }

        BinaryExpression3 binary = parent as BinaryExpression3;
        if (binary == null)
          throw new InvalidOperationException("Unexpected expression type.");

        if (object.ReferenceEquals(binary.Left(), list))
          binary.SetLeft(combined);
        else
          binary.SetRight(combined);
      }
    }

    /// <summary>
    /// Item cap checked by AddConstant, MergeGroup and Distribute; -1 here means no cap.
    /// </summary>
    protected virtual int MaxTermsPerGroup
    {
      get { return -1; }
    }

    public virtual bool ShouldDistribute
    {
      get { return false; }
    }

    internal InExpressionGroup CurrentGroup
    {
      get { return currentGroup; }
      private set { currentGroup = value; }
    }

    internal List<InExpressionGroup> PendingGroups
    {
      get { return pendingGroups; }
      private set { pendingGroups = value; }
    }

    private List<KeyValuePair<DbExpression, ExpressionList>> PendingLists
    {
      get { return pendingLists; }
      set { pendingLists = value; }
    }
  }

  /// <summary>
  /// An ExpressionList whose owner is the compared PropertyExpression and whose items are
  /// constants; kind and length come from the first item, and both setters throw
  /// NotSupportedException.
  /// </summary>
  internal class InExpressionGroup : ExpressionList, FunctionParameter2
  {
    public InExpressionGroup()
    {
    }

    public new PropertyExpression Owner()
    {
      return (PropertyExpression)base.Owner();
    }

    public void SetOperand(PropertyExpression property)
    {
      base.SetOwner(property);
    }

    public ObjectNameKind PrimitiveTypeKind()
    {
      return this.FirstConstant().PrimitiveTypeKind();
    }

    ObjectNameKind FunctionParameter2.g()
    {
      return this.PrimitiveTypeKind();
    }

    public void SetPrimitiveTypeKind(ObjectNameKind kind)
    {
      throw new NotSupportedException();
    }

    public int Length()
    {
      return this.FirstConstant().Length();
    }

    int FunctionParameter2.h()
    {
      return this.Length();
    }

    public void SetLength(int length)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Throws on an empty group; the cast throws InvalidCastException when the first item is not a
    /// ConstantExpression.
    /// </summary>
    private ConstantExpression FirstConstant()
    {
      if (this.Items().Count == 0)
        throw new InvalidOperationException("Empty Arguments collection.");

      return (ConstantExpression)this.Items()[0];
    }
  }
}
