/*
 * An EF Core Property for a column, built with its CLR type and with value generation fixed to
 * Never, that keeps its maximum length as a MaxLength annotation.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Devart.Common.Entity
{
  internal class ColumnProperty : Property
  {
    public ColumnProperty(string name, Type propertyType, EntityType declaringEntityType, ConfigurationSource configurationSource)
      : base(name, propertyType, null, null, declaringEntityType, configurationSource, null)
    {
      this.clrType = propertyType;
      this.ValueGenerated = Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.Never;
    }

    public override Type ClrType { get { return this.clrType; } }
    
    public void SetMaxLength(int? maxLength, ConfigurationSource configurationSource)
    {
      // A null length removes the annotation instead of storing null, so an unlimited length is
      // shown by the annotation being absent.
      if (!maxLength.HasValue)
      {
        RemoveAnnotation("MaxLength");
      }
      else
      {
        this.SetAnnotation("MaxLength", maxLength.Value, configurationSource);
      }
    }

    private Type clrType;
  }
}
