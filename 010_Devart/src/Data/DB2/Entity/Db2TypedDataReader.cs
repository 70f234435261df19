using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;
using Enum = System.Enum;

namespace Devart.Data.DB2.Entity
{
    /// <summary>
    /// DB2 reader that converts each column according to its mapping kind. Booleans can come from a
    /// Y/N string, a native boolean or a number. Time and DateTimeOffset values are read from the
    /// DB2 reader itself. ToDataTable fills a DB2DataTable.
    /// </summary>
    class Db2TypedDataReader : TypedDataReaderBase
	{
        public Db2TypedDataReader(DbDataReader reader, List<ColumnInfo> typeMappings) : base(reader, typeMappings)
		{
		}
		
		#region IDataReader Members

		public override int GetValues(object[] values)
		{
			return base.GetValues(values);
		}

		#endregion

		#region TypedDataReaderBase Members

		protected override object ReadValue(int ordinal)
		{
			// DBNull is checked first, so the typed getters below never see a null column.
			if (reader.IsDBNull(ordinal))
				return DBNull.Value;
			if (typeMappings != null)
			{
				ColumnInfo ms = typeMappings[ordinal];
				if (ms != null)
				{
					switch (ms.PrimitiveTypeKind)
					{
						case PrimitiveTypeKind.String:
							return ReadString(ordinal, ms);
						case PrimitiveTypeKind.Int32:
							return reader.GetInt32(ordinal);
						case PrimitiveTypeKind.Int64:
							return reader.GetInt64(ordinal);
						case PrimitiveTypeKind.Double:
							return reader.GetDouble(ordinal);
						case PrimitiveTypeKind.Decimal:
							return reader.GetDecimal(ordinal);
						case PrimitiveTypeKind.DateTime:
							return reader.GetDateTime(ordinal);
						case PrimitiveTypeKind.Int16:
							return reader.GetInt16(ordinal);
						// There is no signed-byte getter, so the value is read as Int16 and
						// narrowed by the cast.
						case PrimitiveTypeKind.SByte:
							return (sbyte)reader.GetInt16(ordinal);
						case PrimitiveTypeKind.Byte:
							return reader.GetByte(ordinal);
						case PrimitiveTypeKind.Single:
							return reader.GetFloat(ordinal);
						case PrimitiveTypeKind.DateTimeOffset:
							return GetDateTimeOffset2(ordinal);
						case PrimitiveTypeKind.Time:
							return GetTimeSpan(ordinal);
						case PrimitiveTypeKind.Binary:
							// Binary values are returned as the inner reader gives them.
							return reader.GetValue(ordinal);
						case PrimitiveTypeKind.Boolean:
							return ReadBoolean(ordinal, ms);
						case PrimitiveTypeKind.Guid:
							return reader.GetGuid(ordinal);
						default:
							// A mapped kind not listed above throws rather than falling back to
							// the raw value.
							throw BatchErrorFactory.NotSupported(ms.PrimitiveTypeKind);
					}
				}
			}
			// Without a mapping list or a mapping for this column, the inner reader's value is
			// returned unconverted.
			return reader.GetValue(ordinal);
		}

		public override string GetString(int ordinal)
		{
			ColumnInfo ms = null;
			if (typeMappings != null)
				ms = typeMappings[ordinal];
			return ReadString(ordinal, ms);
		}

		string ReadString(int ordinal, ColumnInfo mapping)
		{
			return base.GetString(ordinal);

		}

        public override bool GetBoolean(int ordinal)
		{
			ColumnInfo ms = null;
			if (typeMappings != null)
				ms = typeMappings[ordinal];
			return ReadBoolean(ordinal, ms);
		}

		bool ReadBoolean(int ordinal, ColumnInfo mapping)
		{
			// When DatabaseSpecificType is 40 the column is read as text. "Y" gives true and "N"
			// gives false, while anything else, including "y" or an empty string, throws
			// InvalidOperationException.
			if (mapping != null && mapping.DatabaseSpecificType == 40)
			{
                string value = reader.GetString(ordinal);
                if (value == "Y")
					return true;
				else if (value == "N")
					return false;
				else
					throw new InvalidOperationException(string.Format("Value '{0}' is not compatible with the type '{1}'.", value, "yes no char as boolean"));
			}
            else if (reader.GetFieldType(ordinal) == typeof(Boolean))
                return reader.GetBoolean(ordinal);
			else
			{
				try
				{
                    // Other columns are compared numerically, so 0 gives false and 1 or -2.5 gives
                    // true. A FormatException from the read gives false instead of failing.
                    return reader.GetDecimal(ordinal) != decimal.Zero;
				}
				catch (FormatException)
				{
					return false;
				}
			}
		}

		protected override TimeSpan GetTimeSpan(int ordinal)
		{
            // The inner reader's value must already be a TimeSpan, or the cast throws
            // InvalidCastException.
            return (TimeSpan)reader.GetValue(ordinal);
		}

		protected override DateTimeOffset GetDateTimeOffset2(int ordinal)
		{
            return Db2Reader.GetDateTimeOffset(ordinal);
		}

        DB2DataReader Db2Reader
        {
            // The cast throws InvalidCastException if the wrapped reader is not a DB2DataReader,
            // which also affects GetDateTimeOffset2.
            get { return (DB2DataReader)reader; }
        }

		#endregion

        public DbDataTable ToTypedTable()
        {
            // The cast succeeds because ToDataTable fills the table made by CreateDataTable below,
            // which is a DB2DataTable.
            return (DB2DataTable)ToDataTable();
        }

        protected override DbDataTable CreateDataTable()
		{
            return new DB2DataTable();
		}
	}
}
