/*
 * Lets designer code serialization recreate a DB2LoaderColumn as a constructor call, by describing
 * it as an InstanceDescriptor over the (string, Type) constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace Devart.Data.DB2
{
	internal class DB2LoaderColumnConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null destination type is rejected before any conversion is tried.
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type.");

			if (destinationType == typeof(InstanceDescriptor) && value is DB2LoaderColumn)
			{
				DB2LoaderColumn column = (DB2LoaderColumn)value;
				ConstructorInfo info;
				// Only the name and data type are passed, so size, precision and ordinal are not
				// part of the emitted constructor call.
				info = typeof(DB2LoaderColumn).GetConstructor(new Type[] { typeof(string), typeof(Type) });
				if (info != null)
					return new InstanceDescriptor(info, new object[] { column.GetName(), column.GetDataType() });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
