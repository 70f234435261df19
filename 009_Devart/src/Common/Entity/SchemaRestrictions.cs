/*
 * Holds a restrictions action of kind aa with two independent name and value sets, a primary and a
 * secondary, each made of a string array plus a two-dimensional string table. Nothing here checks
 * that the arrays match in size, and all four stay null until assigned.
 */
using System;

namespace Devart.Common.Entity
{
  internal class SchemaRestrictions : c0
  {
    private string[] names;
    private string[,] values;
    private string[] secondaryNames;
    private string[,] secondaryValues;

    protected SchemaRestrictions() : base(ActionKind.aa) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static SchemaRestrictions Create() => new SchemaRestrictions();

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

    public string[] SecondaryNames
    {
      get => secondaryNames;
      set => secondaryNames = value;
    }

    public string[,] SecondaryValues
    {
      get => secondaryValues;
      set => secondaryValues = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
