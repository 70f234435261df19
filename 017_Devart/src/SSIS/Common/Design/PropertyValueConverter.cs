/*
 * Converts a value of any source type to the edited property's type with Convert.ChangeType, using
 * the supplied culture. It reports that standard values are supported but builds the collection
 * from null.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Devart.SSIS.Common.Design
{
  internal class PropertyValueConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      return new TypeConverter.StandardValuesCollection((System.Collections.ICollection) null);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Needs context.PropertyDescriptor. ChangeType throws when the value cannot be converted.
      return Convert.ChangeType(value, context.PropertyDescriptor.PropertyType.UnderlyingSystemType, (IFormatProvider) culture);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
  }
}
