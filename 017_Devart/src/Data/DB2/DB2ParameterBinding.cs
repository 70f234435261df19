/*
 * The parameter collection of a DB2Command. It holds DB2Parameter objects in order, binds each
 * parameter to the collection while it is a member, and offers the typed members the command uses
 * when it parses markers and merges parameter lists.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Represents the collection of parameters of a <see cref="DB2Command"/>.
  /// </summary>
  [ListBindable(false)]
  public class DB2ParameterBinding : DbParameterBaseCollection
  {
    private readonly DB2Command owner;

    /// <summary>
    /// A null owner is used for the temporary lists built while parsing command text.
    /// </summary>
    internal DB2ParameterBinding(DB2Command owner)
    {
      this.owner = owner;
    }

    internal DB2Command Owner
    {
      get { return owner; }
    }

    protected override Type ItemType
    {
      get { return typeof(DB2Parameter); }
    }

    protected override void OnItemChanged(DbParameter parameter, bool added)
    {
      DB2Parameter param = (DB2Parameter)parameter;
      if (added)
        param.SetBinding(this);
      else if (param.GetBinding() == this)
        param.SetBinding(null);
    }

    /// <summary>
    /// Gets or sets the parameter at the specified index.
    /// </summary>
    public new DB2Parameter this[int index]
    {
      get { return (DB2Parameter)base[index]; }
      set { base[index] = value; }
    }

    /// <summary>
    /// Gets or sets the parameter with the specified name.
    /// </summary>
    public new DB2Parameter this[string parameterName]
    {
      get { return (DB2Parameter)base[parameterName]; }
      set { base[parameterName] = value; }
    }

    /// <summary>
    /// Adds the parameter and returns it.
    /// </summary>
    public DB2Parameter AddParameter(DB2Parameter parameter)
    {
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a parameter with the given name and type and returns it.
    /// </summary>
    public DB2Parameter Add(string parameterName, DB2Type type)
    {
      return AddParameter(new DB2Parameter(parameterName, type));
    }

    /// <summary>
    /// Adds a parameter with the given name and value and returns it.
    /// </summary>
    public DB2Parameter a(string parameterName, object value)
    {
      return AddParameter(new DB2Parameter(parameterName, value));
    }

    public new DB2Parameter GetParameter(int index)
    {
      return (DB2Parameter)base[index];
    }

    public void SetParameter(int index, DB2Parameter parameter)
    {
      base[index] = parameter;
    }

    public void RemoveParameter(DB2Parameter parameter)
    {
      Remove(parameter);
    }
  }
}
