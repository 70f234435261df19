/*
 * Adapts the provider's forward-only DB2DataReader to the shared BaseDataReader contract by
 * passing nearly every call to that inner reader and turning any DB2Exception it throws into a
 * DB2BulkException. Read2 and NextResult2 run inside the connection's monitor. When they fail,
 * they also trace the error, raise it on the connection and reset the connection's transaction
 * state before rethrowing. The standard typed getters fetch the boxed value and convert it with
 * invariant culture. The DB2-specific getters pass provider structures through
 * DataTypeMapper.WrapProviderValue and cast the result. Closing releases the inner reader before
 * the statement, and two non-public provider members are reached by reflection.
 */
namespace Devart.Data.DB2
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections;
	using System.Reflection;
	using global::Devart.Common;
	using global::Devart.Data.DB2.DB2Types;
	using global::Devart.Data.DB2.Devart.Data.Keywords;

	/// <summary>
	/// Represents a way of reading a forward-only stream of rows from a DB2 database.
	/// </summary>
	public partial class DB2DataReader : BaseDataReader, IDataReader
	{
		/* 
		 Factory methods
		*/
		internal DB2DataReader(IBM.Data.DB2.DB2DataReader innerDataReader, DB2Statement statement, DB2Command command, bool internalConnection)
			: base(CommandBehavior.Default)
		{
			// Every later call is delegated to this inner reader, and Close3 closes it.
			_innerDataReader = innerDataReader;
			_statement = statement;
			// Stored only so it can be handed unchanged to the statement's Close2 when this reader
			// closes.
			_internalConnection = internalConnection;
			// The connection is taken once, here. Read2 and NextResult2 use its monitor and error
			// reporting, and GetContext returns it.
			_connection = command.GetConnection();

			// The statement must already have a native command bound to a connection. These
			// asserts enforce that precondition when the reader is built.
			CommonUtils.AssertNotNull(statement.NativeCommand, "InnerCommand");
			CommonUtils.AssertNotNull(statement.NativeCommand.Connection, "Connection");
		}

		~DB2DataReader()
		{
			// The finalizer path passes false, so a DB2 error raised while closing is swallowed
			// rather than thrown on the finalizer thread.
			Dispose(false);
		}

		void IDisposable.Dispose()
		{
			Dispose(true);
			// Cleanup has already run, so finalization is suppressed. A later Dispose(false) would
			// do nothing anyway, because _disposed is set.
			GC.SuppressFinalize(this);
		}

		protected override void Dispose(bool disposing)
		{
			// Close runs at most once, guarded by _disposed. A DB2Exception surfaces as
			// DB2BulkException only on explicit disposal. DB2 errors during finalization, and
			// every other exception type, are discarded.
			try
			{
				if (!_disposed)
					Close();
				// This is reached only when Close returned normally, and it makes any repeated
				// Dispose skip Close.
				_disposed = true;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				if (disposing)
					throw DB2BulkException.CreateException(exDB2);
			}
			catch
			{
			}
		}

		public override void Close3()
		{
			// Order matters: the inner reader is closed first, then the statement.
			if (!_disposed)
			{
				try
				{
					if (_innerDataReader != null)
						_innerDataReader.Close();
					// The reader is marked disposed before the statement is closed. If Close2
					// throws, a later Close3 or Dispose skips both steps.
					_disposed = true;
					if (_statement != null)
					{
						_statement.Close2(_internalConnection);
						// Once the statement is cleared, GetCommandAdapter returns null and
						// NextResult2 no longer sets a current command.
						_statement = null;
					}
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					throw DB2BulkException.CreateException(exDB2);
				}
			}
		}

		public override bool Read2()
		{
			// The row advance runs inside the connection monitor's scope, which the using block
			// always leaves, even when Read throws.
			using (_connection.GetMonitor().Enter())
			{
				try
				{
					// _isNull holds the Read result, which is true while a row is current. IsEmpty
					// relies on this value once _isNullInited is set.
					_isNull = _innerDataReader.Read();
					_isNullInited = true;
					return _isNull;
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					// On a DB2 failure the steps run in order: convert, trace, raise on the
					// connection, reset its transaction state, and then throw. Callers therefore
					// only see DB2BulkException.
					Exception ex = DB2BulkException.CreateException(exDB2);
					_connection.GetMonitor().Trace(_connection, ExceptionStage.Error, ExceptionAction.Trace, ex);
					_connection.RaiseError(ex);
					_connection.ResetTransactionState();
					throw ex;
				}
			}
		}

		public override bool NextResult2()
		{
			// The cached schema is cleared first, because the next result set can have different
			// columns. It is cleared even if advancing then fails.
			_cachedSchema = null;
			_isNullInited = false;
			using (_connection.GetMonitor().Enter())
			{
				try
				{
					// While the provider advances, the owning command is set as the connection's
					// current command. The inner finally clears it even when NextResult throws,
					// and the outer catch then converts the error.
					if (_statement != null)
						_connection.SetCurrentCommand(_statement.Owner);
					try
					{
						return _innerDataReader.NextResult();
					}
					finally
					{
						_connection.SetCurrentCommand(null);
					}
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					Exception ex = DB2BulkException.CreateException(exDB2);
					_connection.GetMonitor().Trace(_connection, ExceptionStage.Error, ExceptionAction.Trace, ex);
					_connection.RaiseError(ex);
					_connection.ResetTransactionState();
					throw ex;
				}
			}
		}

		internal DB2Connection GetContext() { return _connection; }
		/// <summary>
		/// Returns null once Close3 has released the statement.
		/// </summary>
		internal DB2Command GetCommandAdapter() { return _statement != null ? _statement.Owner : null; }

		protected override void PopulateSchemaTable(DataTable fillDataTable)
		{
			// Existing columns in the caller's table are dropped first. A null provider schema
			// therefore leaves fillDataTable with no columns at all.
			fillDataTable.Columns.Clear();
			DataTable schemaTable = this.BuildSchemaTable();
			if (schemaTable != null)
			{
				// The columns are copied to an array and each one is cloned through
				// DataTypeHelper, because a DataColumn can belong to only one DataTable. The rows
				// are then copied into the caller's own table.
				DataColumn[] srcColumns = new DataColumn[schemaTable.Columns.Count];
				schemaTable.Columns.CopyTo(srcColumns, 0);
				for (int i = 0; i < srcColumns.Length; i++)
				{
					DataColumn col = DataTypeHelper.CloneColumn(srcColumns[i]);
					fillDataTable.Columns.Add(col);
				}
				DataTypeHelper.CopyRows(fillDataTable, schemaTable.Rows);
			}
		}

		private DataTable BuildSchemaTable()
		{
			// Builds the provider's schema table and then extends it with a
			// ProviderSpecificDataType column. It also trims the BaseCatalogName and
			// BaseSchemaName values in place.
			DataTable schemaTable = _innerDataReader.GetSchemaTable();
			if (schemaTable != null)
			{
				schemaTable.Columns.Add(SchemaTableOptionalColumn.ProviderSpecificDataType, typeof(Type));
				// These two columns are made writable only for the trim step, and they are locked
				// again after the loop.
				schemaTable.Columns["BaseCatalogName"].ReadOnly = false;
				schemaTable.Columns["BaseSchemaName"].ReadOnly = false;
				// The rows are walked from last to first. Each row is edited in place, so the
				// order does not change the result.
				for (int cnt = schemaTable.Rows.Count - 1; cnt >= 0; cnt--)
				{
					DataRow dr = schemaTable.Rows[cnt];
					// The wrapper type that DataTypeMapper gives for the row's ProviderType is
					// stored. When the mapper returns null, the plain DataType is used instead, so
					// the column never stays empty.
					Type providerSpecificThype = DataTypeMapper.GetWrapperType((DB2Type)dr["ProviderType"]);
					if (providerSpecificThype != null)
						dr[SchemaTableOptionalColumn.ProviderSpecificDataType] = providerSpecificThype;
					else
						dr[SchemaTableOptionalColumn.ProviderSpecificDataType] = (Type)dr["DataType"];

					// trim column names
					string baseCatalogName = dr["BaseCatalogName"] as string;
					// For example, "SAMPLE   " becomes "SAMPLE". A DBNull value yields null
					// through the as-cast and, like an empty string, is left unchanged.
					if (!string.IsNullOrEmpty(baseCatalogName))
						dr["BaseCatalogName"] = baseCatalogName.Trim();
					string baseSchemaName = dr["BaseSchemaName"] as string;
					if (!string.IsNullOrEmpty(baseSchemaName))
						dr["BaseSchemaName"] = baseSchemaName = baseSchemaName.Trim();
				}
				// All three base-name columns end read-only, so callers cannot edit them through
				// the returned table.
				schemaTable.Columns["BaseTableName"].ReadOnly = true;
				schemaTable.Columns["BaseCatalogName"].ReadOnly = true;
				schemaTable.Columns["BaseSchemaName"].ReadOnly = true;
			}
			return schemaTable;
		}

		protected override DbDataReader GetDbDataReader(int ordinal)
		{
			try
			{
				// The nested reader is returned as the provider's own reader type, not wrapped in
				// this class.
				return _innerDataReader.GetData(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override string GetName(int i)
		{
			// The metadata calls here pass straight through. Only DB2Exception is converted, so
			// other exceptions, such as a bad ordinal or an unknown name, reach the caller
			// unchanged.
			try
			{
				return _innerDataReader.GetName(i);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int GetOrdinal(string name)
		{
			try
			{
				return _innerDataReader.GetOrdinal(name);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override Type GetFieldType(int i)
		{
			try
			{
				return _innerDataReader.GetFieldType(i);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override string GetDataTypeName(int i)
		{
			try
			{
				return _innerDataReader.GetDataTypeName(i);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override bool IsDBNull(int i)
		{
			try
			{
				return _innerDataReader.IsDBNull(i);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		#region Type-specified access methods from DbDataReader

		public override string GetString(int i)
		{
			try
			{
				// Convert.ToString accepts any value type. A DBNull column gives an empty string
				// rather than an exception.
				return Convert.ToString(_innerDataReader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override Int16 GetInt16(int i)
		{
			try
			{
				// The typed getters convert the boxed value instead of calling the provider's
				// typed getter, so a compatible column of another type still works. A value
				// outside Int16 range, such as 40000, throws OverflowException, and a DBNull value
				// throws InvalidCastException. Neither is converted.
				return Convert.ToInt16(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override Int32 GetInt32(int i)
		{
			try
			{
				// Convert rounds rather than truncates. For example, a DECIMAL value of 42.7 read
				// here yields 43, and 42.5 yields 42 because it rounds to even.
				return Convert.ToInt32(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override Int64 GetInt64(int i)
		{
			try
			{
				return Convert.ToInt64(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override double GetDouble(int i)
		{
			try
			{
				return Convert.ToDouble(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override float GetFloat(int i)
		{
			try
			{
				return Convert.ToSingle(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override decimal GetDecimal(int i)
		{
			try
			{
				// The invariant NumberFormat only matters when the provider hands back a string.
				// Numeric values convert without it.
				return Convert.ToDecimal(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override DateTime GetDateTime(int i)
		{
			try
			{
				// The invariant DateTimeFormat is used only when the value arrives as text. A
				// DateTime value is returned unchanged.
				return Convert.ToDateTime(_innerDataReader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override DateTimeOffset GetDateTimeOffset(int ordinal)
		{
			try
			{
				// Unlike the getters above, this and GetTimeSpan call the provider's own typed
				// getter directly, with no Convert step.
				return _innerDataReader.GetDateTimeOffset(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public TimeSpan GetTimeSpan(int ordinal)
		{
			try
			{
				return _innerDataReader.GetTimeSpan(ordinal);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public TimeSpan GetTimeSpanByName(string name)
		{
			try
			{
				// The ordinal comes from this class's GetOrdinal, which already converts DB2
				// errors on its own.
				return this.GetTimeSpan(GetOrdinal(name));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override byte GetByte(int i)
		{
			try
			{
				// The byte, char and boolean conversions pass no format provider, so any text is
				// parsed with the current culture.
				return Convert.ToByte(_innerDataReader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override char GetChar(int i)
		{
			try
			{
				return Convert.ToChar(_innerDataReader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override bool GetBoolean(int i)
		{
			try
			{
				return Convert.ToBoolean(_innerDataReader.GetValue(i));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override Guid GetGuid(int i)
		{
			// Both checks come from the base class and run before the inner reader is touched.
			CheckClosed("GetGuid");
			CheckState();

			Guid result;
			try
			{
				// A NULL column yields Guid.Empty rather than throwing.
				if (_innerDataReader.IsDBNull(i))
					result = Guid.Empty;
				else
				{
					// The column's DB2 type decides how the Guid is built. Character and ROWID
					// columns are parsed as text, binary and BLOB columns supply raw bytes, and
					// any other type uses the provider's GetGuid.
					DB2Type type = GetDB2Type(i);
					switch (type)
					{
						case DB2Type.Char:
						case DB2Type.VarChar:
						case DB2Type.LongVarChar:
						case DB2Type.Clob:
						case DB2Type.DbClob:
						case DB2Type.RowId:
							result = new Guid(_innerDataReader.GetString(i));
							break;
						case DB2Type.Binary:
						case DB2Type.VarBinary:
						case DB2Type.LongVarBinary:
						case DB2Type.Blob:
							// The first 16 bytes of the field go through the byte-array Guid
							// constructor. That constructor reads the first three groups in
							// little-endian order, so the bytes do not map to the text form one to
							// one.
							byte[] buffer = new byte[16];
							_innerDataReader.GetBytes(i, 0, buffer, 0, 16);
							result = new Guid(buffer);
							break;
						default:
							result = _innerDataReader.GetGuid(i);
							break;
					}
				}
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
			return result;
		}

		public DB2Type GetDB2Type(int i)
		{
			try
			{
				// The provider reader's non-public GetDB2Type instance method is found by
				// reflection on every call. Its IBM type is then mapped to this library's DB2Type
				// through DataTypeMapper.FromIbmType.
				MethodInfo mi = _innerDataReader.GetType().GetMethod("GetDB2Type", BindingFlags.Instance | BindingFlags.NonPublic);
				if (mi != null)
					return DataTypeMapper.FromIbmType((IBM.Data.DB2.DB2Type)mi.Invoke(_innerDataReader, new object[] { i }));
				// Reached only when the reflected method is not found.
				throw new System.InvalidOperationException();
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			try
			{
				// The offsets and length are forwarded unchanged. Callers stream a large value by
				// advancing fieldOffset by the count each call returns.
				return _innerDataReader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			try
			{
				return _innerDataReader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override object GetValue(int i)
		{
			try
			{
				// Returns the plain CLR value from the provider. GetProviderSpecificValue returns
				// the wrapped DB2 form instead.
				return _innerDataReader.GetValue(i);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int GetValues(object[] values)
		{
			CheckClosed("GetValues");
			CheckState();

			// The null check runs after the closed and state checks, so a closed reader reports
			// that first.
			if (values == null)
				throw new ArgumentNullException("values");
			// Copies min(FieldCount, values.Length) values. For example, 5 columns into a 3-slot
			// array fills slots 0 to 2 and returns 3. A 7-slot array gets 5 values, and slots 5
			// and 6 are left untouched.
			int i = FieldCount;
			if (values.Length < i)
				i = values.Length;
			for (int ndx = 0; ndx < i; ndx++)
				values[ndx] = this.GetValue(ndx);
			return i;
		}

		#endregion

		#region IDataReader Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			try
			{
				// Enumeration reads records from the inner reader directly, not through this
				// wrapper's getters.
				return new DbEnumerator(_innerDataReader);
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		#endregion

		public override Type GetProviderSpecificFieldType(int ordinal)
		{
			// This is the same rule BuildSchemaTable applies to ProviderSpecificDataType: use the
			// mapper's wrapper type when it has one, or else the plain field type.
			return DataTypeMapper.GetWrapperType(GetDB2Type(ordinal)) ?? GetFieldType(ordinal);
		}

		public override object GetProviderSpecificValue(int ordinal)
		{
			try
			{
				// The provider's DB2 structure is passed through WrapProviderValue, so callers get
				// this library's wrapper objects rather than IBM types.
				return DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Value(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int GetProviderSpecificValues(object[] values)
		{
			CheckClosed("GetProviderSpecificValues");
			CheckState();

			if (values == null)
				throw new ArgumentNullException("values");
			// Uses the same min(FieldCount, values.Length) bound as GetValues, but fills each slot
			// with the wrapped provider-specific value.
			int i = FieldCount;
			if (values.Length < i)
				i = values.Length;
			for (int ndx = 0; ndx < i; ndx++)
				values[ndx] = this.GetProviderSpecificValue(ndx);
			return i;
		}

		// DB2
		public object GetDB2Value2(int ordinal)
		{
			try
			{
				// Each DB2 getter pair below follows one pattern. The ordinal form reads the
				// provider structure, wraps it and casts it to the matching wrapper type. The
				// ByName form first resolves the ordinal through GetOrdinal.
				return DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Value(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public object GetDB2ValueByName(string name)
		{
			try
			{
				return DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Value(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public int GetDB2Values(object[] values)
		{
			CheckClosed("GetDB2Values");
			CheckState();

			if (values == null)
				throw new ArgumentNullException("values");
			// Uses the same bound as GetValues. For example, 4 columns with a 10-slot array return
			// 4, and each slot is filled through GetDB2Value2.
			int i = FieldCount;
			if (values.Length < i)
				i = values.Length;
			for (int ndx = 0; ndx < i; ndx++)
				values[ndx] = this.GetDB2Value2(ndx);
			return i;
		}

		public BinaryType GetDB2Binary2(int ordinal)
		{
			try
			{
				// The result of WrapProviderValue is cast to BinaryType, so the column must map to
				// that wrapper for this getter to succeed.
				return (BinaryType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Binary(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public BinaryType GetDB2BinaryByName(string name)
		{
			try
			{
				return (BinaryType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Binary(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public BlobType GetDB2Blob2(int ordinal)
		{
			try
			{
				// The same wrap-and-cast pattern applies to LOB columns. What the returned
				// BlobType holds comes from WrapProviderValue.
				return (BlobType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Blob(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public BlobType GetDB2BlobByName(string name)
		{
			try
			{
				return (BlobType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Blob(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public ClobType GetDB2Clob2(int ordinal)
		{
			try
			{
				return (ClobType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Clob(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public ClobType GetDB2ClobByName(string name)
		{
			try
			{
				return (ClobType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Clob(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DateType GetDB2Date2(int ordinal)
		{
			try
			{
				// DATE columns are read as the provider's date structure and cast to DateType
				// after wrapping.
				return (DateType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Date(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DateType GetDB2DateByName(string name)
		{
			try
			{
				return (DateType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Date(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DecimalType GetDB2Decimal2(int ordinal)
		{
			try
			{
				return (DecimalType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Decimal(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DecimalType GetDB2DecimalByName(string name)
		{
			try
			{
				return (DecimalType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Decimal(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DecimalFloatType GetDB2DecimalFloat2(int ordinal)
		{
			try
			{
				// DECFLOAT columns are read through the provider's decimal-float getter and
				// wrapped as DecimalFloatType.
				return (DecimalFloatType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2DecimalFloat(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DecimalFloatType GetDB2DecimalFloatByName(string name)
		{
			try
			{
				return (DecimalFloatType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2DecimalFloat(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DoubleType GetDB2Double2(int ordinal)
		{
			try
			{
				return (DoubleType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Double(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DoubleType GetDB2DoubleByName(string name)
		{
			try
			{
				return (DoubleType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Double(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int16Type GetDB2Int162(int ordinal)
		{
			try
			{
				return (Int16Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int16(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int16Type GetDB2Int16ByName(string name)
		{
			try
			{
				return (Int16Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int16(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int32Type GetDB2Int322(int ordinal)
		{
			try
			{
				return (Int32Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int32(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int32Type GetDB2Int32ByName(string name)
		{
			try
			{
				return (Int32Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int32(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int64Type GetDB2Int642(int ordinal)
		{
			try
			{
				return (Int64Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int64(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Int64Type GetDB2Int64ByName(string name)
		{
			try
			{
				return (Int64Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Int64(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public RealType GetDB2Real2(int ordinal)
		{
			try
			{
				return (RealType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Real(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public RealType GetDB2RealByName(string name)
		{
			try
			{
				return (RealType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Real(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Real370Type GetDB2Real3702(int ordinal)
		{
			try
			{
				// Uses the provider's Real370 getter, with the same wrap and cast as GetDB2Real2.
				return (Real370Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Real370(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public Real370Type GetDB2Real370ByName(string name)
		{
			try
			{
				return (Real370Type)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Real370(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public RowIdType GetDB2RowId2(int ordinal)
		{
			try
			{
				return (RowIdType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2RowId(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public RowIdType GetDB2RowIdByName(string name)
		{
			try
			{
				return (RowIdType)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2RowId(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2StringValue GetDB2String2(int ordinal)
		{
			try
			{
				return (DB2StringValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2String(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2StringValue GetDB2StringByName(string name)
		{
			try
			{
				return (DB2StringValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2String(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeValue GetDB2Time2(int ordinal)
		{
			try
			{
				return (DB2TimeValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Time(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeValue GetDB2TimeByName(string name)
		{
			try
			{
				return (DB2TimeValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Time(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeStampValue GetDB2TimeStamp2(int ordinal)
		{
			try
			{
				// TIMESTAMP columns are read through the provider's timestamp structure and
				// wrapped as DB2TimeStampValue.
				return (DB2TimeStampValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2TimeStamp(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeStampValue GetDB2TimeStampByName(string name)
		{
			try
			{
				return (DB2TimeStampValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2TimeStamp(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeStampOffsetValue GetDB2TimeStampOffset2(int ordinal)
		{
			try
			{
				return (DB2TimeStampOffsetValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2TimeStampOffset(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2TimeStampOffsetValue GetDB2TimeStampOffsetByName(string name)
		{
			try
			{
				return (DB2TimeStampOffsetValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2TimeStampOffset(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2XmlValue GetDB2Xml2(int ordinal)
		{
			try
			{
				// XML columns are read as the provider's XML structure and wrapped as DB2XmlValue.
				return (DB2XmlValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Xml(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2XmlValue GetDB2XmlByName(string name)
		{
			try
			{
				return (DB2XmlValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2Xml(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2XsrObjectIdValue GetDB2XsrObjectId2(int ordinal)
		{
			try
			{
				return (DB2XsrObjectIdValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2XsrObjectId(ordinal));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public DB2XsrObjectIdValue GetDB2XsrObjectIdByName(string name)
		{
			try
			{
				return (DB2XsrObjectIdValue)DataTypeMapper.WrapProviderValue(InnerDataReader.GetDB2XsrObjectId(GetOrdinal(name)));
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int GetDepth()
		{
			try
			{
				// Reports the provider's Depth directly.
				return _innerDataReader.Depth;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override bool GetIsClosed()
		{
			// A reader with no inner reader counts as closed. Otherwise the provider's IsClosed
			// decides.
			if (_innerDataReader == null)
				return true;
			try
			{
				return _innerDataReader.IsClosed;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		protected override bool GetIsValidRow()
		{
			try
			{
				if (_innerDataReader != null)
				{
					// IsValidRow is read by reflection as a non-public property. If there is no
					// inner reader, or the property is not found, the row counts as invalid.
					PropertyInfo pi = _innerDataReader.GetType().GetProperty("IsValidRow", BindingFlags.Instance | BindingFlags.NonPublic);
					if (pi != null)
						return (bool)pi.GetValue(_innerDataReader, null);
				}
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
			return false;
		}

		public bool GetCacheData()
		{
			try
			{
				// CacheData is passed through to the provider reader in both directions.
				// SetCacheData below writes the same property.
				return _innerDataReader.CacheData;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public void SetCacheData(bool value)
		{
			try
			{
				_innerDataReader.CacheData = value;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int GetRecordsAffected()
		{
			try
			{
				// Returns the provider's RecordsAffected count as is.
				return _innerDataReader.RecordsAffected;
			}
			catch (IBM.Data.DB2.DB2Exception exDB2)
			{
				throw DB2BulkException.CreateException(exDB2);
			}
		}

		public override int FieldCount
		{
			get
			{
				try
				{
					// This count bounds the copy loops in GetValues, GetProviderSpecificValues and
					// GetDB2Values.
					return _innerDataReader.FieldCount;
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					throw DB2BulkException.CreateException(exDB2);
				}
			}
		}

		public override int VisibleFieldCount
		{
			get
			{
				try
				{
					return _innerDataReader.VisibleFieldCount;
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					throw DB2BulkException.CreateException(exDB2);
				}
			}
		}

		/// <summary>
		/// A private alias for _innerDataReader, used by the DB2-specific getters.
		/// </summary>
		private IBM.Data.DB2.DB2DataReader InnerDataReader { get { return _innerDataReader; } }

		public override bool IsEmpty()
		{
			// Before the first Read2, emptiness comes from HasRows. After that it comes from the
			// last Read2 result. For example, with three rows, the fourth Read2 returns false, and
			// IsEmpty then reports true.
			if (!_isNullInited)
				return !HasRows;
			else
				return !_isNull;
		}

		public override bool HasRows
		{
			get
			{
				try
				{
					// Asks the provider whether the current result set has any rows. IsEmpty uses
					// this until the first Read2.
					return _innerDataReader.HasRows;
				}
				catch (IBM.Data.DB2.DB2Exception exDB2)
				{
					throw DB2BulkException.CreateException(exDB2);
				}
			}
		}
	}
}
