/*
 * Extends the loader column with a CLR data type, defaulting to string, and turns it into a
 * DataColumn. The stored size is only read or written while the type is char, char[] or string;
 * for other types GetSize reports 0 and SetSize is ignored. A nested converter turns a type name
 * into a Type and offers a fixed list of eleven common types.
 */
using System;
using System.Data;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Devart.Common;

namespace Devart.Data.DB2
{
	#region  DB2LoaderColumn

	[TypeConverter(typeof(DB2LoaderColumnConverter))]
	public class DB2LoaderColumn : LoaderColumn
	{

		// Fields
		private Type type;

		// Methods
		public DB2LoaderColumn()
		{
			this.type = typeof(string);
		}

		public DB2LoaderColumn(string sourceColumn, Type type)
			: base(sourceColumn, 0, 0, 0)
		{
			this.type = type;
		}

		public DataColumn ToDataColumn()
		{
			DataColumn column1 = new DataColumn(this.GetName(), this.type);
			// A size of 0 leaves MaxLength at its DataColumn default, which is always the case for
			// non-character types because GetSize returns 0 for them.
			if (this.GetSize() != 0)
			{
				column1.MaxLength = this.GetSize();
			}
			return column1;
		}

		public override int GetSize()
		{
			if (DB2LoaderColumn.CheckType(this.type))
			{
				return base.GetSize();
			}
			return 0;
		}

		public override void SetSize(int value)
		{
			// Changing the data type later does not clear a size already stored; it only hides it
			// until a character type is set again.
			if (DB2LoaderColumn.CheckType(this.type))
			{
				base.SetSize(value);
			}
		}

		public Type GetDataType()
		{
			return this.type;
		}

		public void SetDataType(Type value)
		{
			this.type = value;
		}

		public override int GetPrecision()
		{
			return base.GetPrecision();
		}

		public override void SetPrecision(int value)
		{
			base.SetPrecision(value);
		}

		public int ReadOrdinal()
		{
			return this.GetOrdinal();
		}

		public void WriteOrdinal(int value)
		{
			this.SetOrdinal(value);
		}

		private static bool CheckType(Type type)
		{
			return type == typeof(char) || type == typeof(char[]) || type == typeof(string);
		}

		// Nested Types
		private class TypeNameConverter : TypeConverter
		{
			// Methods
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (((sourceType == typeof(string)) && (context != null)) && ((context.Instance != null) && (context.Instance is DB2LoaderColumn)))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (((value != null) && (value is string)) && ((context != null) && (context.Instance != null)))
				{
					string text1 = (string)value;
					// Non-empty strings go through Type.GetType, which returns null for a name it
					// cannot find; empty strings fall through to the base converter.
					if (!CommonUtils.IsEmpty(text1))
					{
						return Type.GetType(text1);
					}
					return base.ConvertFrom(context, culture, value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new TypeConverter.StandardValuesCollection(this.GetStandardValuesCore());
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			private ICollection GetStandardValuesCore()
			{
				return new ArrayList(new Type[] { typeof(bool), typeof(byte), typeof(char), typeof(decimal), typeof(double), typeof(short), typeof(int), typeof(long), 
				typeof(SByte), typeof(float), typeof(string) });
			}
		}
	}
	#endregion
}
