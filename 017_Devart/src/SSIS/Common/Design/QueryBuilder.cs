/*
 * Expands the package variables in a source query: each @[Namespace::Name] (or @[Name]) that
 * names a variable of the package is replaced by the variable's value; other text stays as it is.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
  internal class QueryBuilder
  {
    private static readonly Regex VariableReference = new Regex(@"@\[([^\]]+)\]");

    public string Build(string commandText, Variables variables)
    {
      if (string.IsNullOrEmpty(commandText) || variables == null)
        return commandText;
      return VariableReference.Replace(commandText, match =>
      {
        string name = match.Groups[1].Value;
        if (!variables.Contains(name))
          return match.Value;
        return Convert.ToString(variables[name].Value, CultureInfo.InvariantCulture);
      });
    }
  }
}
