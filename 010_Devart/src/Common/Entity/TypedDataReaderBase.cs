/*
 * Wraps another DbDataReader so that column values and types can follow a list of per-column
 * mappings. Most members pass straight to the inner reader. GetValue and GetValues go through the
 * abstract ReadValue, which subclasses use to convert each column by its mapping. GetFieldType
 * reports the CLR type of the mapping's kind. ToDataTable builds a subclass-supplied table: it
 * adds one column per field typed from the mappings, then reads every remaining row through
 * ReadValue. NextResult and Dispose clear the mappings, so afterwards types come from the inner
 * reader and ToDataTable fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Resources;

namespace Devart.Common.Entity
{
	abstract class TypedDataReaderBase : DbDataReader
	{
		#region Class members

		protected abstract object ReadValue(int ordinal);
		protected abstract DbDataTable CreateDataTable();

		/// <summary>
		/// Being private, this constructor cannot be called by subclasses; they must pass a reader
		/// to the protected one.
		/// </summary>
		private TypedDataReaderBase()
		{
		}

		protected TypedDataReaderBase(DbDataReader reader, List<ColumnInfo> typeMappings)
		{
			// A null reader is rejected, but typeMappings may be null, in which case GetFieldType
			// reports the inner reader's types.
			ArgumentGuard.ThrowIfNull(reader, "reader");
			this.reader = reader;
			this.typeMappings = typeMappings;
		}

		internal List<ColumnInfo> TypeMappings
		{
			get { return typeMappings; }
		}

		/// <summary>
		/// Skips ReadValue and returns the inner reader's unconverted value.
		/// </summary>
		internal object GetRawValue(int ordinal)
		{
			return reader.GetValue(ordinal);
		}

		#endregion

		#region IDataReader Members

		public override void Close()
		{
			// IsClosed is also true when the inner reader has been set to null by Dispose, so
			// closing after disposal does nothing.
			if (!IsClosed)
				reader.Close();
		}

		public override bool GetBoolean(int ordinal)
		{
			return reader.GetBoolean(ordinal);
		}

		public override byte GetByte(int ordinal)
		{
			return reader.GetByte(ordinal);
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return reader.GetChar(ordinal);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override string GetDataTypeName(int ordinal)
		{
			return reader.GetDataTypeName(ordinal);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return reader.GetDateTime(ordinal);
		}

		public override decimal GetDecimal(int ordinal)
		{
			return reader.GetDecimal(ordinal);
		}

		public override double GetDouble(int ordinal)
		{
			return reader.GetDouble(ordinal);
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			return ((System.Collections.IEnumerable)reader).GetEnumerator();
		}

		public override Type GetFieldType(int ordinal)
		{
			return GetMappedFieldType(ordinal);
		}

		public override float GetFloat(int ordinal)
		{
			return reader.GetFloat(ordinal);
		}

		public override Guid GetGuid(int ordinal)
		{
			return reader.GetGuid(ordinal);
		}

		public override short GetInt16(int ordinal)
		{
			return reader.GetInt16(ordinal);
		}

		public override int GetInt32(int ordinal)
		{
			return reader.GetInt32(ordinal);
		}

		public override long GetInt64(int ordinal)
		{
			return reader.GetInt64(ordinal);
		}

		public override string GetName(int ordinal)
		{
			return reader.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			return reader.GetOrdinal(name);
		}

		public override DataTable GetSchemaTable()
		{
			return reader.GetSchemaTable();
		}

		public override string GetString(int ordinal)
		{
			return reader.GetString(ordinal);
		}

		/// <summary>
		/// Unlike the two indexers below, which return the inner reader's raw value, GetValue
		/// converts through ReadValue.
		/// </summary>
		public override object GetValue(int ordinal)
		{
			return ReadValue(ordinal);
		}

		public override int GetValues(object[] values)
		{
			// Fills the smaller of the array length and the field count. With 4 fields, an array
			// of 10 gets slots 0 to 3 and the method returns 4, while an array of 2 gets 2 slots
			// and returns 2.
			int N = values.Length;
			if (N > reader.FieldCount)
				N = reader.FieldCount;
			for (int i = 0; i < N; i++)
				values[i] = ReadValue(i);
			return N;
		}

        public override bool IsDBNull(int ordinal)
        {
            return reader.IsDBNull(ordinal);
        }

		public override bool NextResult()
		{
			// The mappings describe only the first result set, so they are cleared before moving
			// on, and later sets use the inner reader's own types and values.
			typeMappings = null;
			return reader.NextResult();
		}

		public override bool Read()
		{
			return reader.Read();
		}

		public override object this[string name]
		{
			get
			{
				return reader[name];
			}
		}

		public override object this[int ordinal]
		{
			get
			{
				return reader[ordinal];
			}
		}

        public override int Depth
        {
            get { return reader.Depth; }
        }

        public override int FieldCount
        {
            get { return reader.FieldCount; }
        }

        public override bool HasRows
        {
            get { return reader.HasRows; }
        }

        public override bool IsClosed
        {
            get { return reader == null || reader.IsClosed; }
        }

        public override int RecordsAffected
        {
            get 
            {
                if (reader != null)
                    return reader.RecordsAffected;
                // Gives -1 once Dispose has set the inner reader to null.
                return -1;               
            }
        }

		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				if (reader != null)
				{
					// The inner reader is disposed and its reference dropped together with the
					// mappings, which is why IsClosed and RecordsAffected test for null.
					reader.Dispose();
                    reader = null;
					typeMappings = null;
				}
			}
		}

		#endregion

		#region Class methods

		/// <summary>
		/// A null entry falls back to the inner reader's type. An ordinal beyond the mapping list
		/// makes the List indexer throw ArgumentOutOfRangeException.
		/// </summary>
		Type GetMappedFieldType(int ordinal)
		{
			if (typeMappings != null)
			{
				ColumnInfo ms = typeMappings[ordinal];
				if (ms != null)
					return TypeConversions.ToClrType(ms.PrimitiveTypeKind);
			}
			return reader.GetFieldType(ordinal);
		}

        /// <summary>
        /// Columns must exist before rows, because FillRows writes values by ordinal. The table
        /// holds only rows not yet read, and the reader is left past its last row.
        /// </summary>
        public DbDataTable ToDataTable()
        {
            DbDataTable defaultDbDataTable = CreateDataTable();
            CreateColumns(defaultDbDataTable);
            FillRows(defaultDbDataTable);
            return defaultDbDataTable;
        }

        /// <summary>
        /// Requires at least one field, a mapping list, one mapping per field and no null entry.
        /// For example, 3 fields with 2 mappings fails with "2 mapped columns expected, but 3
        /// found." Columns added before a null mapping is found stay in the table.
        /// </summary>
        private void CreateColumns(DbDataTable table)
        {
            if (FieldCount == 0)
            {
                throw new InvalidOperationException("Empty column list.");
            }
            if (typeMappings == null)
            {
                throw new InvalidOperationException("Empty type mappings.");
            }
            if (FieldCount != typeMappings.Count)
            {
                throw new InvalidOperationException(string.Format("{0} mapped columns expected, but {1} found.", typeMappings.Count, FieldCount));
            }
            for (int i = 0; i < FieldCount; i++)
            {
                DataColumn column = table.Columns.Add(GetName(i));
                ColumnInfo reference = typeMappings[i];
                if (reference == null)
                {
                    throw new InvalidOperationException("Undefined column mapping.");
                }
                column.DataType = TypeConversions.ToClrType(reference.PrimitiveTypeKind);
            }
        }

        private void FillRows(DbDataTable table)
        {
            if (!HasRows)
            {
                return;
            }
            // Reads until the inner reader runs out; each cell comes from ReadValue, so it carries
            // the mapped conversion or DBNull.Value.
            while (Read())
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < FieldCount; i++)
                {
                    object obj2 = ReadValue(i);
                    row[i] = obj2;
                }
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// A Guid becomes its 16-byte array; any other value must already be a byte[], or the cast
        /// throws InvalidCastException.
        /// </summary>
        protected virtual byte[] GetByteArray(int ordinal)
        {
            object o = GetValue(ordinal);
            if (o is Guid)
                return ((Guid)o).ToByteArray();
            return (byte[])o;
        }

        /// <summary>
        /// These defaults parse the column's string text; the DB2 subclass overrides both to read
        /// typed values instead.
        /// </summary>
        protected virtual TimeSpan GetTimeSpan(int ordinal)
        {
            return TimeSpan.Parse(GetString(ordinal));
        }

        protected virtual DateTimeOffset GetDateTimeOffset2(int ordinal)
        {
            return DateTimeOffset.Parse(GetString(ordinal));
        }

		#endregion

		#region Class fields

        /// <summary>
        /// Both fields are protected so subclasses can read them directly; Dispose sets both to
        /// null, and NextResult clears typeMappings.
        /// </summary>
        protected DbDataReader reader;
		protected List<ColumnInfo> typeMappings;

		#endregion
	}
}
