/*
 * Shared base of the provider's parameter collections: an ordered list of parameters that finds
 * names exactly first and then ignoring case, and accepts only parameters of the provider's own
 * type (ItemType).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common.Devart.Data.Localization;

namespace Devart.Common
{
  /// <summary>
  /// Base class of the provider's parameter collections.
  /// </summary>
  [ListBindable(false)]
  public abstract class DbParameterBaseCollection : DbParameterCollection
  {
    /// <summary>
    /// Parameters in the order they were added or inserted; the indexes that Add, IndexOf and the
    /// name lookups return are positions in this list.
    /// </summary>
    private readonly List<DbParameter> items = new List<DbParameter>();
    private readonly object syncRoot = new object();

    /// <summary>
    /// The parameter type the collection accepts.
    /// </summary>
    protected abstract Type ItemType { get; }

    /// <summary>
    /// Called after a parameter enters (added is true) or leaves the collection.
    /// </summary>
    protected virtual void OnItemChanged(DbParameter parameter, bool added)
    {
    }

    /// <summary>
    /// Add, Insert and SetParameter all pass values through here: null throws
    /// ArgumentNullException, and any object that is not an instance of ItemType throws
    /// InvalidCastException with the message that names ItemType.
    /// </summary>
    private DbParameter Check(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      if (!ItemType.IsInstanceOfType(value))
        throw new InvalidCastException(Errors.GetError("InvalidParameterType", ItemType.Name));
      return (DbParameter)value;
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override object SyncRoot
    {
      get { return syncRoot; }
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }

    /// <summary>
    /// The parameter is appended before OnItemChanged runs, so a handler already sees it in the
    /// collection; the returned index is always the last position.
    /// </summary>
    public override int Add(object value)
    {
      DbParameter parameter = Check(value);
      items.Add(parameter);
      OnItemChanged(parameter, true);
      return items.Count - 1;
    }

    /// <summary>
    /// Each element goes through Add on its own, so a bad element throws only after the elements
    /// before it were added and notified.
    /// </summary>
    public override void AddRange(Array values)
    {
      if (values == null)
        throw new ArgumentNullException("values");
      foreach (object value in values)
        Add(value);
    }

    public override void Clear()
    {
      // The copy is taken first, so every removed parameter is still reported after the list
      // itself is already empty.
      List<DbParameter> old = new List<DbParameter>(items);
      items.Clear();
      foreach (DbParameter parameter in old)
        OnItemChanged(parameter, false);
    }

    public override bool Contains(object value)
    {
      return IndexOf(value) >= 0;
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    /// <summary>
    /// Matches by reference only, so Contains(object) and Remove find the same instance, not
    /// another parameter with the same name.
    /// </summary>
    public override int IndexOf(object value)
    {
      for (int i = 0; i < items.Count; i++)
        if (object.ReferenceEquals(items[i], value))
          return i;
      return -1;
    }

    /// <summary>
    /// An exact match wins; otherwise the first name equal ignoring case is taken.
    /// </summary>
    public override int IndexOf(string parameterName)
    {
      // A null name matches nothing, so Contains(null) is false and the name-based accessors throw
      // through CheckName.
      if (parameterName == null)
        return -1;
      for (int i = 0; i < items.Count; i++)
        if (items[i].ParameterName == parameterName)
          return i;
      // A case-insensitive pass runs only after the exact pass fails. With names "ID" at 0 and
      // "id" at 1, "id" gives 1 from the first pass and "Id" gives 0 from this one.
      for (int i = 0; i < items.Count; i++)
        if (string.Equals(items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    public override void Insert(int index, object value)
    {
      DbParameter parameter = Check(value);
      items.Insert(index, parameter);
      OnItemChanged(parameter, true);
    }

    /// <summary>
    /// Removing a parameter that is not in the collection does nothing.
    /// </summary>
    public override void Remove(object value)
    {
      int index = IndexOf(value);
      if (index >= 0)
        RemoveAt(index);
    }

    public override void RemoveAt(int index)
    {
      DbParameter parameter = items[index];
      items.RemoveAt(index);
      OnItemChanged(parameter, false);
    }

    public override void RemoveAt(string parameterName)
    {
      RemoveAt(CheckName(parameterName));
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return items[CheckName(parameterName)];
    }

    /// <summary>
    /// Old and new are notified only when the slot really changes, old leaving before new enters;
    /// putting back the same instance sends nothing.
    /// </summary>
    protected override void SetParameter(int index, DbParameter value)
    {
      DbParameter parameter = Check(value);
      DbParameter old = items[index];
      items[index] = parameter;
      if (!object.ReferenceEquals(old, parameter))
      {
        OnItemChanged(old, false);
        OnItemChanged(parameter, true);
      }
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      SetParameter(CheckName(parameterName), value);
    }

    /// <summary>
    /// Turns a name into an index through both passes of IndexOf and throws
    /// IndexOutOfRangeException with the not-found message when neither pass matches; the
    /// name-based get, set and RemoveAt rely on it.
    /// </summary>
    private int CheckName(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(Errors.GetError("ParameterNotFound", parameterName));
      return index;
    }
  }
}
