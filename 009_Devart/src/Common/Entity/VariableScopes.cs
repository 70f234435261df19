using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A stack of variable scopes for the query provider.
  /// </summary>
  internal class VariableScopes
  {
    /// <summary>
    /// A stack of maps.
    /// </summary>
    private List<Dictionary<string, Symbol>> maps = new List<Dictionary<string, Symbol>>();

    /// <summary>
    /// Initializes a new instance of the VariableScopes class.
    /// </summary>
    public VariableScopes()
    {
    }

    /// <summary>
    /// Sets the expression with the specified alias in the current scope.
    /// </summary>
    /// <param name="alias">The alias.</param>
    /// <param name="var">The expression.</param>
    internal void SetVariable(string alias, Symbol var)
    {
      // Writes to the innermost scope and needs PushScope to have run first; with no scope on the
      // stack the index is -1 and the call throws.
      this.maps[this.maps.Count - 1][alias] = var;
    }

    /// <summary>
    /// Pushes a new scope in this query.
    /// </summary>
    internal void PushScope()
    {
      // Aliases compare case-insensitively under the current culture, so "A" and "a" name the same
      // variable.
      this.maps.Add(new Dictionary<string, Symbol>(StringComparer.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Pops the current scope off this map.
    /// </summary>
    internal void PopScope()
    {
      // Calls must pair with PushScope; popping an empty stack throws.
      this.maps.RemoveAt(this.maps.Count - 1);
    }

    /// <summary>
    /// Resolves an expression alias to a defined expression in the current scope.
    /// </summary>
    /// <param name="alias">The alias to lookup.</param>
    /// <returns>The defined expression.</returns>
    internal Symbol LookupVariable(string alias)
    {
      // Searches from the innermost scope outward, so an inner alias hides an outer one with the
      // same name.
      for (int i = this.maps.Count - 1; i >= 0; i--)
      {
        if (this.maps[i].ContainsKey(alias))
        {
          return this.maps[i][alias];
        }
      }

      // Null means the alias is not defined in any open scope, including when no scope has been
      // pushed.
      return null;
    }
  }
}
