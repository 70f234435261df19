/*
 * The name tables of the DB2 canonical function translator, filled by its static constructor.
 */
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal partial class Db2CanonicalFunctionTranslator
  {
    private static Dictionary<string, string> functionNames;
    private static Dictionary<string, FunctionTranslator> functionTranslators;
    private static Dictionary<string, FunctionTranslator> propertyTranslators;
    private static Dictionary<string, string> aggregateNames;
    private static Dictionary<string, AggregateTranslator> aggregateTranslators;
    private static List<string> unsupportedNames;
    private static List<string> nonTranslatedNames;
  }
}
