/*
 * Type converter of DB2Parameter: expands the parameter in property grids and lets designer
 * serialization recreate it through its full constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Devart.Data.DB2
{
  internal class DB2ParameterConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// Expands a DB2Parameter in property grids and describes it to designer code serialization
    /// through its constructor.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // An InstanceDescriptor is offered in every context, so designer serialization can always
      // ask for one.
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
        throw new ArgumentNullException("destinationType");

      DB2Parameter parameter = value as DB2Parameter;
      if (destinationType == typeof(InstanceDescriptor) && parameter != null)
      {
        // The eleven constructor argument types are listed in the same order as the property
        // values passed below, from name and DB2 type through to Value.
        ConstructorInfo ctor = typeof(DB2Parameter).GetConstructor(new Type[] {
          typeof(string), typeof(DB2Type), typeof(int), typeof(ParameterDirection), typeof(bool),
          typeof(byte), typeof(byte), typeof(string), typeof(DataRowVersion), typeof(bool), typeof(object) });
        return new InstanceDescriptor(ctor, new object[] {
          parameter.ParameterName, parameter.GetDB2Type(), parameter.Size, parameter.Direction, parameter.IsNullable,
          parameter.Precision, parameter.Scale, parameter.SourceColumn, parameter.SourceVersion,
          parameter.SourceColumnNullMapping, parameter.Value });
      }
      // Any other target type, or a value that is not a DB2Parameter, is left to the
      // expandable-object converter.
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
