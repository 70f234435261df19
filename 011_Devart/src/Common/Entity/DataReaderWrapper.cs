/*
 * Wraps a provider data reader so that values, field types and a DataTable export follow a
 * per-column list of kinded type mappings, while most typed getters pass straight to the inner
 * reader. GetValue, GetValues, FillRows and byte-array reads go through the subclass's
 * GetConvertedValue, and GetFieldType prefers the mapped CLR type. Read has a first-call rule: if
 * the inner result has no rows but reports affected records, one synthetic row is returned whose
 * column 0, read through GetInt32, is that count. NextResult and Dispose clear the mappings, so
 * mapped types and ToDataTable only apply to the first result set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Data;
using JetBrains.Annotations;

namespace Devart.Common.Entity
{
	internal abstract class DataReaderWrapper : DbDataReader
	{
		/// <summary>
		/// Owned by the wrapper: Dispose disposes it and sets it to null, after which IsClosed is
		/// true and RecordsAffected is -1.
		/// </summary>
		protected DbDataReader innerReader;

		/// <summary>
		/// One entry per column, by ordinal; a null entry means the column has no mapping. May be
		/// null from the start, and is set to null by NextResult.
		/// </summary>
		protected List<IKindedValue> typeMappings;

		/// <summary>
		/// Null until the first Read. It becomes true only when that first Read finds no rows but
		/// RecordsAffected is above zero, and becomes false on any later Read.
		/// </summary>
		private bool? returnsAffectedCount;

		/// <summary>
		/// Produces the value for a column as the mapping wants it; used by GetValue, GetValues,
		/// FillRows and, through GetValue, GetBytesValue.
		/// </summary>
		protected abstract object GetConvertedValue(int ordinal);

		protected abstract DbDataTable CreateDataTable();

		/// <summary>
		/// Countdown used by Read; -1 or 0 leaves the row count to the inner reader.
		/// </summary>
		private int rowLimit = -1;

		protected DataReaderWrapper(DbDataReader reader, List<IKindedValue> mappings)
		{
			// The reader must not be null, but mappings may be; a null list makes GetFieldType
			// fall back to the inner reader and ToDataTable throw.
			ArgumentValidator.ThrowIfNull(reader, "reader");
			innerReader = reader;
			typeMappings = mappings;
		}

		[CanBeNull]
		internal List<IKindedValue> GetMappings()
		{
			return typeMappings;
		}

		internal object GetRawValue(int ordinal)
		{
			return innerReader.GetValue(ordinal);
		}

		public override void Close()
		{
			// IsClosed also covers a disposed wrapper, so Close after Dispose does not touch the
			// nulled inner reader.
			if (!IsClosed)
			{
				innerReader.Close();
			}
		}

		public override bool GetBoolean(int ordinal)
		{
			return innerReader.GetBoolean(ordinal);
		}

		public override byte GetByte(int ordinal)
		{
			return innerReader.GetByte(ordinal);
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return innerReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return innerReader.GetChar(ordinal);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return innerReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override string GetDataTypeName(int ordinal)
		{
			return innerReader.GetDataTypeName(ordinal);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return innerReader.GetDateTime(ordinal);
		}

		public override decimal GetDecimal(int ordinal)
		{
			return innerReader.GetDecimal(ordinal);
		}

		public override double GetDouble(int ordinal)
		{
			return innerReader.GetDouble(ordinal);
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			return ((System.Collections.IEnumerable)innerReader).GetEnumerator();
		}

		public override Type GetFieldType(int ordinal)
		{
			// Goes through the mappings rather than the inner reader, so the reported type matches
			// what GetValue returns for mapped columns.
			return GetMappedFieldType(ordinal);
		}

		public override float GetFloat(int ordinal)
		{
			return innerReader.GetFloat(ordinal);
		}

		public override Guid GetGuid(int ordinal)
		{
			return innerReader.GetGuid(ordinal);
		}

		public override short GetInt16(int ordinal)
		{
			return innerReader.GetInt16(ordinal);
		}

		public override int GetInt32(int ordinal)
		{
			// Serves the synthetic affected-count row from Read: while the flag is true, column 0
			// yields RecordsAffected, for example 3 after an UPDATE that touched three rows, and
			// not a stored value.
			if (ordinal == 0 && returnsAffectedCount.GetValueOrDefault())
			{
				return RecordsAffected;
			}
			return innerReader.GetInt32(ordinal);
		}

		public override long GetInt64(int ordinal)
		{
			return innerReader.GetInt64(ordinal);
		}

		public override string GetName(int ordinal)
		{
			return innerReader.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			return innerReader.GetOrdinal(name);
		}

		public override DataTable GetSchemaTable()
		{
			return innerReader.GetSchemaTable();
		}

		public override string GetString(int ordinal)
		{
			return innerReader.GetString(ordinal);
		}

		public override object GetValue(int ordinal)
		{
			return GetConvertedValue(ordinal);
		}

		public override int GetValues(object[] values)
		{
			// Fills at most FieldCount entries: a 10-slot array on a 4-column row gets slots 0 to
			// 3 and the result 4, while a 2-slot array gets 2. Each value goes through the
			// conversion.
			int count = values.Length;
			if (count > innerReader.FieldCount)
			{
				count = innerReader.FieldCount;
			}
			for (int i = 0; i < count; i = checked(i + 1))
			{
				values[i] = GetConvertedValue(i);
			}
			return count;
		}

		public override bool IsDBNull(int ordinal)
		{
			return innerReader.IsDBNull(ordinal);
		}

		public override bool NextResult()
		{
			// Mappings describe the first result only, so later results report the inner reader's
			// types and cannot be exported with ToDataTable.
			typeMappings = null;
			return innerReader.NextResult();
		}

		public override bool Read()
		{
			// First call: a real row clears the flag and is returned as usual. With no rows, a
			// positive RecordsAffected makes this call return true once, so callers see one row
			// holding the count; zero or -1 returns false.
			if (!returnsAffectedCount.HasValue)
			{
				if (innerReader.Read())
				{
					returnsAffectedCount = false;
					return true;
				}
				returnsAffectedCount = RecordsAffected > 0;
				return returnsAffectedCount.Value;
			}
			// Any later call ends the synthetic row, so the next call goes to the inner reader,
			// which has nothing left after an empty result.
			returnsAffectedCount = false;
			// With a positive limit, each call after the first counts down and returns false on
			// reaching zero. A limit of 3 gives false on the fourth call, without reading the
			// inner reader.
			if (rowLimit > 0)
			{
				rowLimit--;
				if (rowLimit == 0)
				{
					return false;
				}
			}
			return innerReader.Read();
		}

		public override object this[string name]
		{
			get
			{
				return innerReader[name];
			}
		}

		public override object this[int ordinal]
		{
			get
			{
				return innerReader[ordinal];
			}
		}

		public override int Depth
		{
			get
			{
				return innerReader.Depth;
			}
		}

		public override int FieldCount
		{
			get
			{
				return innerReader.FieldCount;
			}
		}

		public override bool HasRows
		{
			get
			{
				return innerReader.HasRows;
			}
		}

		public override bool IsClosed
		{
			get
			{
				return innerReader == null || innerReader.IsClosed;
			}
		}

		public override int RecordsAffected
		{
			get
			{
				if (innerReader != null)
				{
					return innerReader.RecordsAffected;
				}
				return -1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The inner reader is disposed only on an explicit dispose and only once, since the
			// field is then null.
			base.Dispose(disposing);
			if (disposing && innerReader != null)
			{
				innerReader.Dispose();
				innerReader = null;
				typeMappings = null;
			}
		}

		[CanBeNull]
		private Type GetMappedFieldType(int ordinal)
		{
			if (typeMappings != null)
			{
				// The list is indexed by ordinal, so an ordinal past its end throws
				// ArgumentOutOfRangeException from List rather than falling back.
				IKindedValue mapping = typeMappings[ordinal];
				if (mapping != null)
				{
					return ClrTypeHelpers.GetClrType(mapping.PrimitiveKind());
				}
			}
			return innerReader.GetFieldType(ordinal);
		}

		[NotNull]
		public DbDataTable ToDataTable()
		{
			// Order matters: columns must exist before rows are filled, and rows are read by Read,
			// which moves this reader forward, so it can be exported once.
			DbDataTable table = CreateDataTable();
			CreateColumns(table);
			FillRows(table);
			return table;
		}

		private void CreateColumns([NotNull] DbDataTable table)
		{
			// Every check fails before any column is added. The mapping list must have exactly
			// FieldCount entries: 5 mappings against 4 fields throws the count message.
			if (FieldCount == 0)
			{
				throw new InvalidOperationException("Empty column list.");
			}
			if (typeMappings == null)
			{
				throw new InvalidOperationException("Empty type mappings.");
			}
			if (FieldCount != checked(typeMappings.Count))
			{
				throw new InvalidOperationException(string.Format("{0} mapped columns expected, but {1} found.", typeMappings.Count, FieldCount));
			}
			for (int ordinal = 0; ordinal < FieldCount; ordinal = checked(ordinal + 1))
			{
				// The column is added before its mapping is checked, so a null entry throws while
				// the table already holds the earlier columns and this one.
				DataColumn column = table.Columns.Add(GetName(ordinal));
				IKindedValue mapping = typeMappings[ordinal];
				if (mapping == null)
				{
					throw new InvalidOperationException("Undefined column mapping.");
				}
				column.DataType = ClrTypeHelpers.GetClrType(mapping.PrimitiveKind());
			}
		}

		private void FillRows([NotNull] DbDataTable table)
		{
			// An empty result returns the table with columns and no rows.
			if (!HasRows)
			{
				return;
			}
			while (Read())
			{
				DataRow row = ((DataTable)table).NewRow();
				for (int ordinal = 0; ordinal < FieldCount; ordinal++)
				{
					object value = GetConvertedValue(ordinal);
					row[ordinal] = value;
				}
				((DataTable)table).Rows.Add(row);
			}
		}

		public override T GetFieldValue<T>(int ordinal)
		{
			// Nullable targets are unwrapped first, so int? is served by GetInt32 in the same way
			// as int.
			Type type = ClrTypeHelpers.GetNonNullableType(typeof(T));
			if (type == typeof(string))
			{
				return (T)(object)GetString(ordinal);
			}
			if (type == typeof(int))
			{
				return (T)(object)GetInt32(ordinal);
			}
			if (type == typeof(long))
			{
				return (T)(object)GetInt64(ordinal);
			}
			if (type == typeof(short))
			{
				return (T)(object)GetInt16(ordinal);
			}
			if (type == typeof(sbyte))
			{
				// sbyte and the unsigned types are read as Int64 and narrowed with an explicit
				// cast.
				return (T)(object)(sbyte)GetInt64(ordinal);
			}
			if (type == typeof(decimal))
			{
				return (T)(object)GetDecimal(ordinal);
			}
			if (type == typeof(double))
			{
				return (T)(object)GetDouble(ordinal);
			}
			if (type == typeof(float))
			{
				return (T)(object)GetFloat(ordinal);
			}
			if (type == typeof(DateTime))
			{
				return (T)(object)GetDateTime(ordinal);
			}
			if (type == typeof(DateTimeOffset))
			{
				return (T)(object)GetDateTimeOffsetValue(ordinal);
			}
			if (type == typeof(TimeSpan))
			{
				return (T)(object)GetTimeSpanValue(ordinal);
			}
			if (type == typeof(Guid))
			{
				return (T)(object)GetGuid(ordinal);
			}
			if (type == typeof(bool))
			{
				return (T)(object)GetBoolean(ordinal);
			}
			if (type == typeof(byte[]))
			{
				return (T)(object)GetBytesValue(ordinal);
			}
			if (type == typeof(byte))
			{
				return (T)(object)GetByte(ordinal);
			}
			if (type == typeof(ushort))
			{
				return (T)(object)(ushort)GetInt64(ordinal);
			}
			if (type == typeof(uint))
			{
				return (T)(object)(uint)GetInt64(ordinal);
			}
			if (type == typeof(ulong))
			{
				return (T)(object)(ulong)GetInt64(ordinal);
			}
			if (type == typeof(char))
			{
				return (T)(object)GetChar(ordinal);
			}
			if (ClrTypeHelpers.IsEnumType(type))
			{
				// Enums are built from the Int64 value using the non-nullable form of T, because
				// ToObject needs an enum type.
				return (T)Enum.ToObject(type, GetInt64(ordinal));
			}
			// Any type not listed here goes to the inner reader unchanged, skipping the mappings.
			return innerReader.GetFieldValue<T>(ordinal);
		}

		protected virtual byte[] GetBytesValue(int ordinal)
		{
			// Reads the converted value; a Guid becomes its 16-byte ToByteArray form, and any
			// other value must already be a byte array or the cast throws.
			object value = GetValue(ordinal);
			if (value is Guid)
			{
				return ((Guid)value).ToByteArray();
			}
			return (byte[])value;
		}

		protected virtual TimeSpan GetTimeSpanValue(int ordinal)
		{
			// Both parse the column's string form with the current culture; subclasses override
			// them when the provider returns these types directly.
			return TimeSpan.Parse(GetString(ordinal));
		}

		protected virtual DateTimeOffset GetDateTimeOffsetValue(int ordinal)
		{
			return DateTimeOffset.Parse(GetString(ordinal));
		}
	}
}
