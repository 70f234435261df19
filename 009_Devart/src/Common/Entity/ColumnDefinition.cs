/*
 * Defines a column-definition action of kind o that carries a provider manifest, assignable after
 * creation, and dispatches itself to a visitor through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class ColumnDefinition : ActionBase
  {
    private ProviderManifestBase manifest;

    protected ColumnDefinition() : base(ActionKind.o) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static ColumnDefinition Create() => new ColumnDefinition();

    public ProviderManifestBase Manifest
    {
      get => manifest;
      set => manifest = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
