using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Defines a composite query node.
  /// </summary>
  internal class CompositeNode : QueryNode
  {
    /// <summary>
    /// Nodes built from the constructor's arguments land in the distinct list; this list starts
    /// empty and is replaced only through SetChildren.
    /// </summary>
    private List<QueryNode> _aggregates = new List<QueryNode>();
    private List<QueryNode> _distinctAggregates = new List<QueryNode>();
    private List<QueryNode> _argumentAggregates = new List<QueryNode>();
    /// <summary>
    /// Backs IsDistinct, so SetDistinct and IsDistinct read and write this one flag.
    /// </summary>
    private bool _isWindow = false;
    /// <summary>
    /// Keys compare case-insensitively under the current culture, so two arguments whose keys
    /// differ only in case share one entry.
    /// </summary>
    private Dictionary<string, QueryNode> _argumentAggregatesMap = new Dictionary<string, QueryNode>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    internal List<QueryNode> Children { get { return _aggregates; } }

    /// <summary>
    /// Sets the child nodes.
    /// </summary>
    internal void SetChildren(List<QueryNode> value) { _aggregates = value; }

    /// <summary>
    /// Gets the nodes.
    /// </summary>
    internal List<QueryNode> Nodes { get { return _distinctAggregates; } }

    /// <summary>
    /// Gets the extra nodes.
    /// </summary>
    internal List<QueryNode> ExtraNodes { get { return _argumentAggregates; } }

    /// <summary>
    /// Sets the extra nodes.
    /// </summary>
    internal void SetExtraNodes(List<QueryNode> value) { _argumentAggregates = value; }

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
    internal Dictionary<string, QueryNode> NodesByName { get { return _argumentAggregatesMap; } }

    /// <summary>
    /// Every argument is indexed by its key and also appended to Nodes, in the order given.
    /// </summary>
    public CompositeNode(string functionName, DbExpression functionDefinition, List<QueryNode> arguments)
      : base(functionName, functionDefinition)
    {
      foreach (QueryNode argument in arguments)
      {
        // A later argument with the same key replaces the earlier one in the map, but both stay in
        // Nodes, so the map can hold fewer entries than the list.
        _argumentAggregatesMap[argument.Key()] = argument;
        this.Nodes.Add(argument);
      }
    }
  }
}
