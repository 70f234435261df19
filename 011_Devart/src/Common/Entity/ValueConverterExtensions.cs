/*
 * Resolves a property's value converter, trying the converter configured on the property first and
 * otherwise one held by a Devart type mapping stored among its annotations; HasConverter is true
 * when either source yields one.
 */
namespace Devart.Common.Entity
{
  using System.Linq;
  using Microsoft.EntityFrameworkCore;
  using Microsoft.EntityFrameworkCore.Infrastructure;
  using Microsoft.EntityFrameworkCore.Metadata;
  using Microsoft.EntityFrameworkCore.Storage;
  using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

  internal static class ValueConverterExtensions
  {
    public static bool HasConverter(this IProperty property)
    {
      return property.FindValueConverter() != null;
    }

    public static ValueConverter FindValueConverter(this IProperty property)
    {
      var valueConverter = property.GetValueConverter();
      // The fallback takes the first annotation whose value is a DevartTypeMapping; when none
      // exists, or its mapping has no converter, the result stays null.
      if (valueConverter == null)
      {
        var conv = (DevartTypeMapping)property.GetAnnotations()
          .FirstOrDefault((IAnnotation a) => a.Value is DevartTypeMapping)?.Value;
        valueConverter = ((CoreTypeMapping)conv)?.Converter;
      }
      return valueConverter;
    }
  }
}
