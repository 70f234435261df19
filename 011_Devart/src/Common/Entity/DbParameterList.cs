using System.Collections.Generic;
using System.Data.Common;
using System.Collections;
using System.Linq;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a collection of Parameters relevant to a Command as well as their respective mappings to columns in a DataSet.
  /// This class cannot be inherited.
  /// Entity Framework compatible.
  /// </summary>
  internal class DbParameterList : DbParameterCollection
  {
    #region Constructors

    public DbParameterList()
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets a value indicating whether the DataParameterCollection has a fixed size.
    /// </summary>
    public override bool IsFixedSize { get { return false; } }
    /// <summary>
    /// Gets a value indicating whether the DataParameterCollection is read-only.
    /// </summary>
    public override bool IsReadOnly { get { return false; } }
    /// <summary>
    /// Gets a value indicating whether access to the collection is synchronized (thread safe).
    /// </summary>
    public override bool IsSynchronized { get { return false; } }
    /// <summary>
    /// Gets the number of DbParameter objects in the collection.
    /// </summary>
    public override int Count { get { return this.parameters.Count; } }
    /// <summary>
    /// Gets an object that can be used to synchronize access to the DbParameterCollection object.
    /// </summary>
    public override object SyncRoot { get { return this.syncRoot; } }
    #endregion

    #region Protected Methods
    protected override DbParameter GetParameter(string parameterName)
    {
      // Single throws when no parameter has this name and when several do; the comparison is
      // ordinal and case-sensitive.
      return this.parameters.Single(p => p.ParameterName == parameterName);
    }

    protected override DbParameter GetParameter(int index)
    {
      return this.parameters[index];
    }

    /// <summary>
    /// Replaces the parameter in place; the target index comes from IndexOf(string), so a missing
    /// name throws and of several with the name the first is replaced.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value)
    {
      // Only DbParameterBase instances are accepted; any other DbParameter throws
      // InvalidCastException here and in the other object-taking members.
      DbParameterBase par = (DbParameterBase)value;
      this.parameters[IndexOf(parameterName)] = par;
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      DbParameterBase par = (DbParameterBase)value;
      this.parameters[index] = par;
    }
    #endregion

    #region Public Methods

    public void AddParameter(DbParameterBase value)
    {
      parameters.Add(value);
    }

    public void AddParameters(IEnumerable<DbParameterBase> values)
    {
      this.parameters.AddRange(values);
    }

    public override int Add(object value)
    {
      DbParameterBase par = (DbParameterBase)value;
      this.AddParameter(par);
      // Returns the new index, which is the last one because Add always appends.
      return parameters.Count - 1;
    }
    
    public override void AddRange(System.Array values)
    {
      // Elements that are not DbParameterBase are skipped without an error, unlike Add.
      this.parameters.AddRange(values.OfType<DbParameterBase>());
    }
    
    public override void Clear()
    {
      this.parameters.Clear();
    }

    public override bool Contains(string value)
    {
      return this.parameters.Any(p => p.ParameterName == value);
    }

    public override bool Contains(object value)
    {
      DbParameterBase par = (DbParameterBase)value;
      return this.parameters.Contains(par);
    }

    public override void CopyTo(System.Array array, int index)
    {
      // Copies a snapshot array, so array must have room for Count elements starting at index.
      System.Array.Copy(this.parameters.ToArray(), 0, array, index, parameters.Count);
    }

    public override IEnumerator GetEnumerator()
    {
      return this.parameters.GetEnumerator();
    }

    /// <summary>
    /// Like IndexOf(object), a missing name returns -1.
    /// </summary>
    public override int IndexOf(string parameterName)
    {
      return this.parameters.FindIndex(p => p.ParameterName == parameterName);
    }

    public override int IndexOf(object value)
    {
      DbParameterBase par = (DbParameterBase)value;
      return this.parameters.IndexOf(par);
    }

    public override void Insert(int index, object value)
    {
      DbParameterBase par = (DbParameterBase)value;
      this.parameters.Insert(index, par);
    }

    public override void Remove(object value)
    {
      DbParameterBase par = (DbParameterBase)value; 
      this.parameters.Remove(par);
    }

    public override void RemoveAt(string parameterName)
    {
      // Throws when the name is absent, for the same reason.
      this.parameters.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index)
    {
      this.parameters.RemoveAt(index);
    }
    #endregion

    #region Fields
    private List<DbParameterBase> parameters = new List<DbParameterBase>();
    private object syncRoot = new object();
    #endregion
  }
}
