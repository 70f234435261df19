using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using IBM.Data.DB2;
using Devart.Common;

namespace Devart.Data.DB2
{
	/// <summary>
	/// Represents a parameter to a DB2 command and optionally its mapping to DataSet. 
	/// </summary>
	[TypeConverter(typeof(DB2ParameterConverter))]
	public class DB2Parameter : DbParameterBase, IDbDataParameter, IDataParameter, ICloneable
	{
		#region Internal properties
		/// <summary>
		/// The wrapper keeps its own IBM parameter and forwards type, size, precision, scale and
		/// value to it; other properties live on the base.
		/// </summary>
		private DB2ParameterBinding binding;
		private IBM.Data.DB2.DB2Parameter adoParameter;
		private object convertedValue;
		/// <summary>
		/// Nothing in the code shown reads this list; it is kept for other parts of the provider.
		/// </summary>
		internal ArrayList pendingItems = new ArrayList();
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		public DB2Parameter()
		{
			adoParameter = new IBM.Data.DB2.DB2Parameter();
			// New parameters start nullable and hold DBNull, not null, so an unset value is sent
			// as SQL NULL.
			IsNullable = true;
			adoParameter.Value = System.DBNull.Value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="type">The type.</param>
		public DB2Parameter(string parameterName, DB2Type type) : this()
		{
			ParameterName = parameterName;
			SetDB2Type(type);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="value">The value.</param>
		public DB2Parameter(string parameterName, object value) : this()
		{
			ParameterName = parameterName;
			Value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="type">The type.</param>
		/// <param name="size">The size.</param>
		public DB2Parameter(string parameterName, DB2Type type, int size) : this()
		{
			ParameterName = parameterName;
			SetDB2Type(type);
			Size = size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="type">The type.</param>
		/// <param name="size">The size.</param>
		/// <param name="sourceColumn">The source column.</param>
		public DB2Parameter(string parameterName, DB2Type type, int size, string sourceColumn) : this()
		{
			ParameterName = parameterName;
			SetDB2Type(type);
			Size = size;
			SourceColumn = sourceColumn;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="type">The type.</param>
		/// <param name="size">The size.</param>
		/// <param name="direction">The direction.</param>
		/// <param name="isNullable">Is nullable.</param>
		/// <param name="precision">The precision.</param>
		/// <param name="scale">The scale.</param>
		/// <param name="sourceColumn">The source column.</param>
		/// <param name="sourceVersion">The source version.</param>
		/// <param name="value">The value.</param>
		public DB2Parameter(string parameterName, DB2Type type, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value) : this()
		{
			ParameterName = parameterName;
			SetDB2Type(type);
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion  = sourceVersion;
			Value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2Parameter"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="type">The type.</param>
		/// <param name="size">The size.</param>
		/// <param name="direction">The direction.</param>
		/// <param name="isNullable">Is nullable.</param>
		/// <param name="precision">The precision.</param>
		/// <param name="scale">The scale.</param>
		/// <param name="sourceColumn">The source column.</param>
		/// <param name="sourceVersion">The source version.</param>
		/// <param name="sourceColumnNullMapping">if set to <c>true</c> [source column null mapping].</param>
		/// <param name="value">The value.</param>
		public DB2Parameter(string parameterName, DB2Type type, int size, ParameterDirection direction, bool isNullable,
			byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value) : this()
		{
			ParameterName = parameterName;
			SetDB2Type(type);
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn  = sourceColumn;
			SourceVersion  = sourceVersion;
			Value = value;
			// SourceColumnNullMapping is set last, after all the other fields are in place.
			SourceColumnNullMapping = sourceColumnNullMapping;
		}

		internal DB2Parameter(object adoParameter) : this()
		{
			IBM.Data.DB2.DB2Parameter oledbParameter = (IBM.Data.DB2.DB2Parameter)adoParameter;

			ParameterName = oledbParameter.ParameterName;
			// The IBM type is copied directly, skipping DataTypeMapper; the value is not copied,
			// so the new wrapper starts with DBNull.
			this.adoParameter.DB2Type = oledbParameter.DB2Type;			
			IsNullable = oledbParameter.IsNullable;
			Size = oledbParameter.Size;
			Direction = oledbParameter.Direction;
			Precision = oledbParameter.Precision;
			Scale = oledbParameter.Scale;			
			SourceColumn  = oledbParameter.SourceColumn;
			SourceColumnNullMapping = oledbParameter.SourceColumnNullMapping;
			SourceVersion  = oledbParameter.SourceVersion;
		}

		#endregion

		#region IDbDataParameter support

		/// <summary>
		/// Resets the DbType property to its original settings.
		/// </summary>
		public override void ResetDbType()
		{
		}

		#endregion

		/// <summary>
		/// Returns the parameter name.
		/// </summary>
		/// <returns>The name of the parameter.</returns>
		public override string ToString()
		{
			return ParameterName;
		}

		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		/// <returns>The copy of the parameter.</returns>
		public DB2Parameter Duplicate()
		{
			// Makes a new wrapper with its own IBM parameter, so changing the copy's type or size
			// does not affect the original; the value object is shared, not copied.
			return new DB2Parameter(ParameterName, GetDB2Type(), Size, Direction, IsNullable, Precision,
				Scale, SourceColumn, SourceVersion, SourceColumnNullMapping, Value);
		}

		#region ICloneable support
		object ICloneable.Clone()
		{
			return Duplicate();
		}
		#endregion

		#region Internal properties

		/// <summary>
		/// Converts to a native provider parameter.
		/// </summary>
		/// <returns>The native provider parameter.</returns>
		internal IBM.Data.DB2.DB2Parameter ToNativeParameter()
		{
			// A new native parameter is made on each call, so values written back to the returned
			// object, such as output parameters, do not reach this wrapper.
			IBM.Data.DB2.DB2Parameter retValue = new IBM.Data.DB2.DB2Parameter();
			retValue.ParameterName = ParameterName;
			retValue.DB2Type = adoParameter.DB2Type;
			retValue.Direction = Direction;
			// Sends the already unwrapped provider value, not the wrapped value seen through
			// Value.
			retValue.Value = adoParameter.Value;
			retValue.Scale = adoParameter.Scale;
			retValue.Precision = adoParameter.Precision;
			retValue.Size = adoParameter.Size;
			retValue.SourceColumn = SourceColumn;
			retValue.SourceVersion = SourceVersion;
			retValue.SourceColumnNullMapping = SourceColumnNullMapping;
			return retValue;
		}
		#endregion


		/// <summary>
		/// Sets or gets a value indicating the data type of the parameter.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="System.Data.DbType"/> value indicating the data type of the parameter.</returns>
		public override DbType DbType
		{
			get
			{
				return adoParameter.DbType;
			}
			set
			{
				adoParameter.DbType = value;
			}
		}

		/// <summary>
		/// Gets the DB2 type of the parameter.
		/// </summary>
		/// <returns>The DB2 type.</returns>
		public DB2Type GetDB2Type()
		{
			// DB2Type maps to and from IBM's DB2Type through DataTypeMapper, so the two enums need
			// not share numeric values.
			return DataTypeMapper.FromIbmType(adoParameter.DB2Type);
		}

		/// <summary>
		/// Sets the DB2 type of the parameter.
		/// </summary>
		/// <param name="value">The DB2 type.</param>
		public void SetDB2Type(DB2Type value)
		{
			adoParameter.DB2Type = DataTypeMapper.ToIbmType(value);
		}

		/// <summary>
		/// Gets or sets the DB2 type of the parameter through GetDB2Type and SetDB2Type.
		/// </summary>
		public DB2Type DB2Type
		{
			get { return GetDB2Type(); }
			set { SetDB2Type(value); }
		}

		/// <summary>
		/// Sets or gets the Value of the parameter.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An object that is the value of the parameter. 
		/// The default value is null.
		/// </returns>
		public override object Value
		{
			get
			{
				// With OverrideValueOnNull set, DBNull is reported as null, while the provider
				// parameter itself still holds DBNull.
				if (CommonUtils.OverrideValueOnNull && DBNull.Value.Equals(adoParameter.Value))
					return null;

				// The wrapped value is cached, so a native value changed outside the wrapper is
				// not seen until SetNativeParameter clears the cache.
				if (convertedValue == null)
					convertedValue =
						DataTypeMapper.WrapProviderValue(this.adoParameter.Value);

				return convertedValue;
			}
			set
			{
				// The caller's object is cached as given, and only the unwrapped form is sent to
				// the provider.
				convertedValue = value;
				adoParameter.Value = DataTypeMapper.UnwrapValue(convertedValue);
			}
		}
		internal bool ShouldSerializeValue()
		{
			return (!DBNull.Value.Equals(this.Value));
		}


		/// <summary>
		/// Sets the native provider parameter.
		/// </summary>
		/// <param name="adoParameter">The native parameter.</param>
		internal void SetNativeParameter(object adoParameter)
		{
			this.adoParameter = (IBM.Data.DB2.DB2Parameter)adoParameter;
			// The cache is cleared so that Value is wrapped again from the new native parameter's
			// value.
			convertedValue = null;
		}

		/// <summary>
		/// Gets the maximum size, in bytes, of the data within the column. 
		/// </summary>
		/// <returns>The maximum size, in bytes, of the data within the column.</returns>
		public override int GetSize()
		{
			return adoParameter.Size;
		}

		/// <summary>
		/// Sets the maximum size, in bytes, of the data within the column. 
		/// </summary>
		/// <param name="value">The maximum size.</param>
		public override void SetSize(int value)
		{
			// Changing size, precision or scale resets any binding by name already set up, so the
			// parameter is bound again with the new metadata.
			ClearBindByName();
			adoParameter.Size = value;
		}

		byte IDbDataParameter.Precision
		{
			get
			{
				return adoParameter.Precision;
			}
			set
			{
				ClearBindByName();
				adoParameter.Precision = value;
			}
		}

		byte IDbDataParameter.Scale
		{
			get
			{
				return adoParameter.Scale;
			}
			set
			{
				ClearBindByName();
				adoParameter.Scale = value;
			}
		}

		internal DB2ParameterBinding GetBinding()
		{
			return this.binding;
		}

		internal void SetBinding(DB2ParameterBinding value)
		{
			this.binding = value;
		}
	}
}
