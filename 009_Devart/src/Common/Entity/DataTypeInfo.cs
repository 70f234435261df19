/*
 * Holds a data-type action of kind ab with a name array and a two-dimensional string table of
 * values, both null until assigned, and dispatches itself to a visitor through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class DataTypeInfo : c0
  {
    private string[] names;
    private string[,] values;

    protected DataTypeInfo() : base(ActionKind.ab) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DataTypeInfo Create() => new DataTypeInfo();

    public string[] Names
    {
      get => names;
      set => names = value;
    }

    public string[,] Values
    {
      get => values;
      set => values = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
