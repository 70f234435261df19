using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Defines a composite query node.
  /// </summary>
  internal class CompositeNode : Symbol
  {
    /// <summary>
    /// Nodes built from the constructor's arguments land in the distinct list; this list starts
    /// empty and is replaced only through SetChildren.
    /// </summary>
    private List<Symbol> _aggregates = new List<Symbol>();
    private List<Symbol> _distinctAggregates = new List<Symbol>();
    private List<Symbol> _argumentAggregates = new List<Symbol>();
    /// <summary>
    /// Backs IsDistinct, so SetDistinct and IsDistinct read and write this one flag.
    /// </summary>
    private bool _isWindow = false;
    /// <summary>
    /// Keys compare case-insensitively under the current culture, so two arguments whose keys
    /// differ only in case share one entry.
    /// </summary>
    private Dictionary<string, Symbol> _argumentAggregatesMap = new Dictionary<string, Symbol>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    internal List<Symbol> Children { get { return _aggregates; } }

    /// <summary>
    /// Sets the child nodes.
    /// </summary>
    internal void SetChildren(List<Symbol> value) { _aggregates = value; }

    /// <summary>
    /// Gets the nodes.
    /// </summary>
    internal List<Symbol> Nodes { get { return _distinctAggregates; } }

    /// <summary>
    /// Gets the extra nodes.
    /// </summary>
    internal List<Symbol> ExtraNodes { get { return _argumentAggregates; } }

    /// <summary>
    /// Sets the extra nodes.
    /// </summary>
    internal void SetExtraNodes(List<Symbol> value) { _argumentAggregates = value; }

    /// <summary>
    /// Gets a value indicating whether this node is distinct.
    /// </summary>
    internal bool IsDistinct { get { return _isWindow; } }

    /// <summary>
    /// Sets a value indicating whether this node is distinct.
    /// </summary>
    internal void SetDistinct(bool value) { _isWindow = value; }

    /// <summary>
    /// Gets the nodes by their keys.
    /// </summary>
    internal Dictionary<string, Symbol> NodesByName { get { return _argumentAggregatesMap; } }

    /// <summary>
    /// Every argument is indexed by its key and also appended to Nodes, in the order given.
    /// </summary>
    public CompositeNode(string functionName, List<string> functionDefinition, List<Symbol> arguments)
      : base(functionName, functionDefinition)
    {
      foreach (Symbol argument in arguments)
      {
        // A later argument with the same key replaces the earlier one in the map, but both stay in
        // Nodes, so the map can hold fewer entries than the list.
        _argumentAggregatesMap[argument.Name] = argument;
        this.Nodes.Add(argument);
      }
    }
  }
}
