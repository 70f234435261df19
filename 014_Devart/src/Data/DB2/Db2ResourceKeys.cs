/*
 * Gathers, as internal string constants, the resource keys the DB2 provider uses for connection,
 * command, transaction, bulk copy and error messages. The class derives from ProviderBase and adds
 * only these constants. Being const, each value is compiled directly into every place that uses
 * it.
 */
using Devart.Common;

namespace Devart.Data.DB2
{
	class Db2ResourceKeys : ProviderBase
	{
		/// <summary>
		/// Values carry different prefixes, such as Connection_, DbConnection_, DB2Connection_ and
		/// DB2ConnectionString_, and some have none. A key's value therefore cannot be built from
		/// its field name and must be used exactly as written.
		/// </summary>
		internal const string ConnectionStringKey = "Connection_ConnectionString";
		internal const string ServerKey = "DB2Connection_Server";
		internal const string DatabaseKey = "DB2Connection_Database";
		internal const string ServerTypeKey = "DB2Connection_ServerType";
		internal const string ConnectionTimeoutKey = "DbConnection_ConnectionTimeout";
		internal const string ConnectionStateKey = "DbConnection_State";
		internal const string ConnectionStateChangeKey = "DbConnection_StateChange";
		internal const string InfoMessageKey = "DbConnection_InfoMessage";
		internal const string CannotConvertParamValueKey = "CanNotConvertParamValue";
		internal const string NoUnnamedParamSuppliedKey = "NoUnnamedParamSupplied";
		internal const string ArithOverflowKey = "ArithOverflowMessage";
		internal const string DivideByZeroKey = "DivideByZeroMessage";
		internal const string ConversionOverflowKey = "ConversionOverflowMessage";
		internal const string ErrorKey = "DB2Connection_Error";
		internal const string LocalFailoverKey = "DB2Connection_LocalFailover";
		internal const string ConnectionLostKey = "DB2Connection_ConnectionLost";
		internal const string InvalidParameterValueKey = "InvalidParameterValue";
		internal const string TransactionAlreadyUsedKey = "DB2Transaction_AlreadyUsed";
		internal const string ParamHolderNotSupportedKey = "ParamHolderNotSupported";
		internal const string BulkCopyClosedKey = "DB2BulkCopy_Closed";
		internal const string BulkCopyBusyPropertyKey = "DB2BulkCopy_CanNotChangePropWhileBusy";
		internal const string ArgOutOfRangeKey = "ArgOutOfRange";
		internal const string NoStoredProcedureKey = "NoStoredProcedureExists";
		internal const string InvalidMultipartNameKey = "InvalidMultipartNameToManyParts";
		/// <summary>
		/// These two values differ only by the Un in the second.
		/// </summary>
		internal const string StmtAlreadyPreparedKey = "StmtAlreadyPrepared";
		internal const string StmtAlreadyUnpreparedKey = "StmtAlreadyUnprepared";
		internal const string TransactionMustBeStartedKey = "TransactionMustBeStarted";
		/// <summary>
		/// ConnectTimeoutKey and ConnectionTimeoutKey above are distinct keys with different
		/// values, even though their names are nearly the same.
		/// </summary>
		internal const string ConnectTimeoutKey = "DB2ConnectionString_ConnectTimeout";
		internal const string EnlistKey = "DB2ConnectionString_Enlist";
		internal const string ConnectionLifetimeKey = "DB2ConnectionString_ConnectionLifetime";
		internal const string StartRecordPositiveKey = "DB2Command_StartRecordPositive";
	}
}
